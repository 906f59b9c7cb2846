/*
 * Draws the attack cooldown bar and rounded coordinates for the PlayerAttack in PAtt, and offers a
 * Leave action that stops the network roles.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Mirror;

public class UIManager : MonoBehaviour
{
    public Transform ManaBar;
    public Text Cords;

    public float MaxAttackDelay = 4;

    public static PlayerAttack PAtt;
    void Update()
    {
        if(PAtt)
        {
         // Bar width is remaining delay over MaxAttackDelay: 2 s left with a maximum of 4 gives
         // 0.5.
         if(PAtt.NextAttack > Time.time)
          ManaBar.localScale = new Vector2(-(Time.time-PAtt.NextAttack)/MaxAttackDelay,1);
         else
          ManaBar.localScale = new Vector2(0,1);

         if(Cords)
            Cords.text = Mathf.Round(PAtt.transform.position.x)+" / "+Mathf.Round(PAtt.transform.position.y);
        }
    }

    public void Leave()
    {
      // Each stop runs in its own try, so a failure in one does not skip the others.
      try
      {
         NetworkHandler.inst.StopHost();
      }
      catch{}

      try
      {
         NetworkHandler.inst.StopServer();
      }
      catch{}

      try
      {
         NetworkHandler.inst.StopClient();
      }
      catch{}
      
      
    }
}
