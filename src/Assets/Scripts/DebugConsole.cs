/*
 * An in-game command console for the local player. F3 shows or hides the panel. OnCommandSend
 * parses typed commands and acts on the sibling PlayerData, and LogAppend adds each result to the
 * log.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Mirror;

public class DebugConsole : MonoBehaviour
{
    public GameObject debugConsole;
    public Text debugConsoleLog;

    PlayerAttack patt;
    PlayerMovement m;
    PlayerData dat;

    void Start()
    {
       if(!GetComponent<PlayerData>().isLocalPlayer)
         Destroy(this);

      patt = GetComponent<PlayerAttack>();
      m = GetComponent<PlayerMovement>();
      dat = GetComponent<PlayerData>();
    }

   void Update()
   {  
      if(Input.GetKeyDown(KeyCode.F3))
      {
         // These components are set to the panel's state before it flips, so opening the console
         // disables attacking and movement, and closing it enables them again.
         patt.enabled = debugConsole.activeInHierarchy;
         m.enabled = debugConsole.activeInHierarchy;
        debugConsole.SetActive(!debugConsole.activeInHierarchy);
      }
     
      
   }

   public void OnCommandSend(string Command)
   {
      try
      {
         // Newlines are stripped before splitting on spaces, so "tp 5 -3" gives ["tp","5","-3"],
         // and cmds[0] always exists.
         Command = Command.Replace("\n","");
         string[] cmds = Command.Split(' ');
         string feedback = cmds[0]+" ->   ";
         #region teleport
         if(cmds[0] == "tp")
         {
             try
             {
            // A missing or non-integer coordinate throws into the catch, whose message replaces
            // the whole feedback line.
            transform.position = new Vector3(int.Parse(cmds[1]),int.Parse(cmds[2]),0);
            feedback += "Teleport Erfolgreich";
             }
             catch
             {
                feedback = "Fehler beim Teleportieren";
             }
         }
         #endregion
         #region kill
         else if(cmds[0] == "kill")
         {
             try
             {
            // Dealing exactly the current HP brings HP to 0, so PlayerData respawns the player.
            dat.Damage(dat.HP,Vector2.zero,"_________________");
            feedback += "Kill Erfolgreich";
             }
             catch
             {
                feedback = "Fehler beim Kill";
             }
         }
         #endregion
         #region heal
         else if(cmds[0] == "heal")
         {
             try
             {
            // Negative damage adds the current HP again: 30 becomes 60, while 70 becomes 140 and
            // is clamped to MaxHP.
            dat.Damage(-dat.HP,Vector2.zero,"_________________");
            feedback += "Heilen Erfolgreich";
             }
             catch
             {
                feedback = "Fehler beim Heilen";
             }
         }
         #endregion
         else
         {
            feedback+="Kommando wurde nicht gefunden";
         }

         LogAppend(feedback);

      }
      catch (UnityException e)
      {
         Debug.LogWarning(e);
      }
   }

   public void LogAppend(string Message)
   {
      // Prepending puts the newest message on top.
      debugConsoleLog.text = Message + "\n" + debugConsoleLog.text;
   }
}
