/*
 * Holds a player's name, colour and hit points and keeps them in step across the network. The
 * owning local client chooses name and colour in Start and applies damage delivered through
 * RpcDamage. Every physics step, the owning client sends colour, HP and name to the server via
 * CmdUpdateColorUI, which stores them and relays them to the other clients. Every copy redraws
 * sprite, light, name tag and health bar from those fields.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Mirror;

public class PlayerData : NetworkBehaviour
{
   [Header("Data")]
   public string Name;
   public Color color;

   [Header("UI")]
   public Text nameTagText;
   public float nameTagOffset;
   public RectTransform healthBarTransform;
   public RawImage healthBarImg;
   public float healthBarOffset;

   public Renderer Spriterenderer;

   public Renderer SurroundLight;

   ScoreboardUpdater Sc;

   public int MaxHP = 100;


   public int HP;
   Rigidbody2D rig;
   PlayerAttack att;



   void Start()
   {
      HP = MaxHP;
      if (!hasAuthority || !isLocalPlayer)
         return;
    if (!String.IsNullOrEmpty(PlayerNameInput.DisplayName)){
      Name = PlayerNameInput.DisplayName;
    }
    else
    {
      Name = "DEBUG";
    }

    if (!String.IsNullOrEmpty(PlayerNameInput.DisplayColor)){
      // A hex colour is kept only if it is fully opaque and its HSV value is at least 0.8.
      // Otherwise a random colour with saturation 0.7–1 and value 0.6–1 is used, as also happens
      // when parsing fails or the input is empty.
      if(ColorUtility.TryParseHtmlString("#"+PlayerNameInput.DisplayColor, out color))
         {
           Color.RGBToHSV(color, out float h, out float s, out float v);
           if(v < 0.8 || color.a < 1)
              color = UnityEngine.Random.ColorHSV(0f, 1f, .7f, 1f, .6f, 1f);
           
         }
      else
         color = UnityEngine.Random.ColorHSV(0f, 1f, .7f, 1f, .6f, 1f);
    }
    else
    {
       color = UnityEngine.Random.ColorHSV(0f, 1f, .7f, 1f, .6f, 1f);
    }

      att = GetComponent<PlayerAttack>();
      rig = GetComponent<Rigidbody2D>();
      Sc = GetComponent<ScoreboardUpdater>();

   }

   [Command]
   public void DestBullet(GameObject dest)
   {
      NetworkServer.Destroy(dest);
   }

   public void Damage(int dmg,Vector2 Knockback, string Attacker)
   {
     // Knockback applies only when HP stays within 1..MaxHP. A lethal hit respawns the player
     // instead, and a heal above MaxHP is clamped.
     HP -= dmg;
     if(HP <= 0)
        Respawn(Attacker);
     else if(HP > MaxHP)
        HP = MaxHP;
     else
     {
      rig.AddForce(Knockback);
     }
   }

   [ClientRpc]
   public void RpcDamage(int dmg, Vector2 Knockback, string Attacker)
   {
    // This reaches every client, but only the owner applies the damage. The new HP then reaches
    // the others through CmdUpdateColorUI.
    if(!hasAuthority || !isLocalPlayer)
      return;
     Damage(dmg, Knockback, Attacker);
   }
   void Respawn(string Attacker)
   {
      // The attacker is credited before the player is moved.
      Sc.CmdAddScore(Attacker);
      try
      {
         transform.position = NetworkHandler.inst.Spawnpoints[UnityEngine.Random.Range(0,NetworkHandler.inst.Spawnpoints.Length)].transform.position;
      }
      catch
      {
         // If picking a spawn point throws, the spawn points are reloaded and the pick is retried
         // once.
         NetworkHandler.inst.LoadSpawnPoints();
         transform.position = NetworkHandler.inst.Spawnpoints[UnityEngine.Random.Range(0,NetworkHandler.inst.Spawnpoints.Length)].transform.position;
      }
      // Resetting NextAttack lets the respawned player attack at once.
      att.NextAttack = Time.time;
      HP = MaxHP;
   }
   public void FixedUpdate()
   {
    Spriterenderer.material.color = color;
    SurroundLight.material.color = color;
    nameTagText.color = color;
    nameTagText.text = Name;
    healthBarImg.color = color;
    // The float cast avoids integer division: HP 50 of 100 gives width 0.5.
    healthBarTransform.localScale = new Vector2((float)HP/MaxHP,1);

    if (!hasAuthority || !isLocalPlayer)
         return;
    
    CmdUpdateColorUI(color,HP,Name);
   }

   [Command]
   public void CmdUpdateColorUI(Color c,int hp,string n)
   {
      HP = hp;
      color = c;
      Name = n;
      RpcUpdateColorUI(c,hp,n);   
   }

   [ClientRpc]
   public void RpcUpdateColorUI(Color c,int hp,string n)
   {
      // The owner skips the relayed values so its own locally computed ones are not overwritten.
      if (hasAuthority && isLocalPlayer)
         return;

      HP = hp;
      color = c;
      Name = n;  
   }
   
    
}
