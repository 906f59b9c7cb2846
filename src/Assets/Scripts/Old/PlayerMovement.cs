using UnityEngine;
using Mirror;

public class PlayerMovement : NetworkBehaviour
{
    //Public vars
    public float movementSpeed = 40;
    public float distanceFromMouse = 8;
    public float roationSpeed = 3;

    //Privates vars
    private Rigidbody2D rig;
    private PlayerData data;

    //This function will run at the start of the game
    void Start()
    {
        //References for code
        rig = GetComponent<Rigidbody2D>();
        data = GetComponent<PlayerData>();
    }

    //This function is called every fixed frame update
    private void FixedUpdate()
    {
        // Only the owner rotates. UpdateUI below runs for every copy so every name tag follows its
        // player.
        if (hasAuthority && isLocalPlayer)
        {

            // Mouse motion takes priority over the keyboard axes. With neither, the rotation is
            // kept.
            if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
            {
                //Converting Waypoint to direction point to the point
                Vector3 diference = Input.mousePosition;
                diference.z = 5.23f;
                // The mouse position is in screen pixels, so the player position is projected to
                // screen space before subtracting.
                Vector3 transpos = Camera.main.WorldToScreenPoint(transform.position);
                diference.x -= transpos.x;
                diference.y -= transpos.y;
                //Calucate angle to point
                float angle = Mathf.Atan2(diference.y, diference.x) * Mathf.Rad2Deg;

                //Rotate rigidbody to point
                rig.rotation = angle - 90f;
            }
            else if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0)
            {
                Debug.Log("Horizontal:"+Input.GetAxis("Horizontal")+"           Vertical:"+Input.GetAxis("Vertical"));
                float angle = Mathf.Atan2(Input.GetAxis("Vertical"), Input.GetAxis("Horizontal")) * Mathf.Rad2Deg;
                // Atan2 measures from +X, so subtracting 90 turns the object's up axis toward the
                // target.
                rig.rotation = angle - 90f;
            }
        }
        UpdateUI();
        
    }
    public void UpdateUI()
    {
        // The world offset above the player is converted to screen coordinates for the UI.
        data.nameTagText.transform.position = Camera.main.WorldToScreenPoint(transform.position + new Vector3(0, data.nameTagOffset));
        data.healthBarTransform.position = Camera.main.WorldToScreenPoint(transform.position + new Vector3(0, data.healthBarOffset));
    }

}
