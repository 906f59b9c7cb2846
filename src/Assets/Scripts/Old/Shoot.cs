/*
 * Drives a projectile in one of three attack modes. Normal shots fly as physics bodies, Beams are
 * parented lasers cut short at walls, and Waves are parented areas that grow. Hit detection and
 * damage run only on the server, which reaches players through PlayerData.RpcDamage and removes
 * projectiles with NetworkServer.Destroy. Clients receive pose, colour and parent through
 * ClientRpcs. A player whose Name equals Author takes no damage from the projectile, only
 * knockback.
 */
using UnityEngine;
using Mirror;
public class Shoot : NetworkBehaviour
{
    [HideInInspector]
    public string Author;
    public float minVel = 10;
    public int Damage = 17;
    public float Livetime = 2;

    public float LaserLength = 10;
    Rigidbody2D rig;
    [HideInInspector]
    public AttackMode Mode;

    public float KnockbackMultiplier = 20;
    public float KnockbackMultiplier1 = 30;

    float MinTime;

    public Transform Parent;


    float DamageDelay;
    float KnockDelay;

    public Renderer Light;
    void Start()
    {
        rig = GetComponent<Rigidbody2D>();
        // This 0.07 s grace period after spawning delays self-knockback and the Normal slowness
        // check. Wave age is also measured from it.
        MinTime = Time.time + .07f;


        if(Mode == AttackMode.Beam || Mode == AttackMode.Wave)
        {
            transform.parent = Parent;
            // Beams and Waves expire after Livetime. Normal shots are removed when they hit
            // another shot or a non-author player, or when they slow down.
            StartCoroutine(DestThisInSek(Livetime));
            RpcApplyPosition(transform.position, transform.rotation);
        }
    }
    [ClientRpc]
    void RpcApplyPosition(Vector3 pos, Quaternion rot)
    {
        transform.position = pos;
        transform.rotation = rot;
    }

    System.Collections.IEnumerator DestThisInSek(float sec)
    {
        yield return new WaitForSeconds(sec);
        NetworkServer.Destroy(gameObject);
    }


    private void OnCollisionEnter2D(Collision2D collision) {

        if(!isServer)
            return;

        if(Mode == AttackMode.Normal && collision.gameObject.CompareTag("Shot1"))
        {
            NetworkServer.Destroy(collision.gameObject);
            NetworkServer.Destroy(gameObject);
        }

        if(Mode == AttackMode.Normal && collision.gameObject.CompareTag("Player"))
        {
            PlayerData data = collision.gameObject.GetComponent<PlayerData>();
            if(data.Name != Author)
            {
               // Knockback points opposite the shot's velocity, scaled by KnockbackMultiplier.
               data.RpcDamage(Damage, -(rig.velocity*KnockbackMultiplier), Author);
               NetworkServer.Destroy(gameObject);
            }
            else
            {
               // The shooter's own shot deals 0 damage, and Damage(0) leaves HP unchanged, so only
               // the knockback applies. The shot is not destroyed.
               if(Time.time > MinTime)
                  data.RpcDamage(0, -(rig.velocity*KnockbackMultiplier1), Author);
            }
            
        }


    }

    private void OnTriggerStay2D(Collider2D collision) {

        if(!isServer)
            return;

        if (Mode == AttackMode.Beam && collision.gameObject.CompareTag("Player") && DamageDelay < Time.time)
        {
            PlayerData data = collision.gameObject.GetComponent<PlayerData>();
            if(data.Name != Author)
            {
               data.RpcDamage(Damage, transform.up*KnockbackMultiplier, Author);
               // DamageDelay is a single field per beam, which limits the beam to one damaging hit
               // per 0.07 s across all players it touches.
               DamageDelay = Time.time + 0.07f;
            }
        }


           if (Mode == AttackMode.Beam && collision.gameObject.CompareTag("Player") && KnockDelay < Time.time)
        {
            PlayerData data= collision.gameObject.GetComponent<PlayerData>();
            if(data.Name == Author)
            {
               if(Time.time > MinTime)
               {
                  // Recoil pushes the shooter against the beam's direction at most every 0.05 s.
                  data.RpcDamage(0, -transform.up*KnockbackMultiplier1, Author);
                  KnockDelay = Time.time + 0.05f;
               }
            }
            
        }
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if(!isServer)
            return;
            
        if (Mode == AttackMode.Wave && collision.gameObject.CompareTag("Player"))
        {
            PlayerData data = collision.gameObject.GetComponent<PlayerData>();
            if(data.Name != Author)
            {
               // Damage falls linearly with age: Damage 17, Livetime 2 and an age of 1 s give
               // 17*0.5 = 8.5, truncated to 8.
               data.RpcDamage((int)(Damage*((Livetime-(Time.time-MinTime))/Livetime)), rig.velocity*KnockbackMultiplier, Author);
            }
            
        }

    }



    bool firstFrame = true;
    void FixedUpdate()
    {
        if(!isServer)
            return;

        // On the first server step, the sprite colour is copied to the light and sent to clients
        // together with the parent.
        if(firstFrame)
        {
        Color c = GetComponent<SpriteRenderer>().color;
        Light.material.color = c;
        RpcDoColor(c,Parent);
        firstFrame = false;
        }


        // Speed is measured as |x|+|y|: velocity (6, 3) gives 9, which is below the default minVel
        // of 10, so the shot is removed.
        if(Mode == AttackMode.Normal && Time.time > MinTime && Mathf.Abs(rig.velocity.x)+Mathf.Abs(rig.velocity.y) < minVel)
        {
            NetworkServer.Destroy(gameObject);
        }
        
        if(Mode == AttackMode.Normal)
        {
         float angle = Mathf.Atan2(rig.velocity.y, rig.velocity.x) * Mathf.Rad2Deg;
         // Subtracting 90° turns the sprite's up axis to face the velocity.
         rig.rotation = angle - 90f;   
       }
        

        
        if(Mode == AttackMode.Beam)
        {
            // The beam's y scale becomes the distance to the first wall along transform.up, or
            // LaserLength if no wall is hit.
            RaycastHit2D ray =Physics2D.Raycast(new Vector2(transform.position.x,transform.position.y), new Vector2(transform.up.x,transform.up.y), LaserLength, LayerMask.GetMask("Wall"));
            if(ray.collider!=null)
            {
                transform.localScale = new Vector3(1,ray.distance,1);
            }
            else
            {
                transform.localScale = new Vector3(1,LaserLength,1);
            }
        }
            
        // The wave grows with age: at 0.5 s its scale is (3.5, 3).
        if(Mode == AttackMode.Wave)
            transform.localScale = new Vector2((Time.time-MinTime)*5+1,(Time.time-MinTime)*2+2);

    }
    [ClientRpc]
    public void RpcDoColor(Color c, Transform _Parent)
    {
        GetComponent<SpriteRenderer>().color = c;
        Light.material.color = c;
        transform.parent = _Parent;
    }

}
