/*
 * Fires the local player's attacks. On the owning client, Update maps each mouse button to an
 * attack and calls the command. On the server, the command copies that attack's bullet prefab,
 * stamps it with the shooter's name, mode, colour and knockback, pushes it along the player's
 * facing and spawns it. Start hands the local player to UIManager.PAtt and to the camera.
 */
using UnityEngine;
using Mirror;

public class PlayerAttack : NetworkBehaviour
{
    public Attack[] Attacks;
    public float NextAttack;

    void Start()
    {
        if (!isLocalPlayer)
            return;
        //Hand the spawned local player to the UI and the camera
        UIManager.PAtt = this;
        Camera.main.GetComponent<SmoothCamera2D>().target = transform;
    }

    void Update()
    {
        if (!hasAuthority || !isLocalPlayer)
            return;
        //Mouse0, Mouse1 and Mouse2 fire attack 0, 1 and 2 once the cooldown is over
        for (int i = 0; i < Attacks.Length; i++)
        {
            // One NextAttack is shared by all attacks: a beam fired at t = 1 blocks every button
            // until t = 4.
            if (Input.GetKeyDown(KeyCode.Mouse0 + i) && Time.time >= NextAttack)
            {
                NextAttack = Time.time + Attacks[i].Duration;
                CmdAttack(i);
            }
        }
    }

    [Command]
    public void CmdAttack(int index)
    {
        Attack attack = Attacks[index];
        GameObject bullet = Instantiate(attack.Bullet, transform.position, transform.rotation);
        Shoot shoot = bullet.GetComponent<Shoot>();
        shoot.Author = GetComponent<PlayerData>().Name;
        shoot.Mode = attack.attackMode;
        shoot.Parent = transform;
        shoot.KnockbackMultiplier = attack.Knockback;
        bullet.GetComponent<SpriteRenderer>().color = GetComponent<PlayerData>().color;
        bullet.GetComponent<Rigidbody2D>().AddForce(transform.up * attack.BulletForce);
        NetworkServer.Spawn(bullet);
    }
}
