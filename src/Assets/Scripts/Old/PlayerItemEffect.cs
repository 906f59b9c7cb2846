/*
 * Applies timed vision effects that the server triggers through ClientRpcs, and shows the owner a
 * bar for the effect's remaining time. Each effect rescales the light, and for VisionUp also the
 * camera. A coroutine then restores the stored values after the duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class PlayerItemEffect : NetworkBehaviour
{
    public Transform Light;

    float NextEffect = 0;

    public float MaxCooldown = 10;

    public Transform LoadBar;

    void Start()
    {
        if(!isLocalPlayer || !hasAuthority)
         Destroy(LoadBar.gameObject);
    }


    #region VisionUP
    [ClientRpc]
    public void RpcDoVisonUp(float time,float Strength)
    {
        // The cooldown is set on every copy before the ownership check, so all clients agree on
        // when the next effect may start.
        if(Time.time > NextEffect)
        {
         NextEffect = Time.time + time;
      if(!isLocalPlayer || !hasAuthority)
         return;
        Vector3 stored = Light.localScale;
        // With Strength 1.5, the light grows by 1.95 and the camera view by 1.5. The reset divides
        // the camera size by the same factor.
        Light.localScale *= Strength * 1.3f;
        Camera.main.orthographicSize *= Strength;
        StartCoroutine(VisonUpReset(time, Strength, stored));
        }

    }

    IEnumerator VisonUpReset(float time,float Strength, Vector3 Scale)
    {
        yield return new WaitForSeconds(time);
        Light.localScale = Scale;
        Camera.main.orthographicSize /= Strength;
    }
    #endregion

    #region DownVision
    [ClientRpc]
    public void RpcDoVisionDown(float time)
    {
        if(Time.time > NextEffect)
        {
         NextEffect = Time.time + time;
         // The light is hidden only on copies that are not the local player, so the owner's own
         // view keeps its light.
         if(!isLocalPlayer || !hasAuthority)
       {
           Vector3 stored = Light.localScale;
           Light.localScale = Vector2.zero;
           StartCoroutine(VisonDownReset(time, stored));
      }
        }

    }

    IEnumerator VisonDownReset(float time, Vector3 Stored)
    {
        yield return new WaitForSeconds(time);
        Light.localScale = Stored;
    }

    #endregion


    private void Update() {
      if(isLocalPlayer && hasAuthority)
      {
     // Bar width is remaining effect time over MaxCooldown: 5 s left with MaxCooldown 10 gives
     // 0.5.
     if(Time.time < NextEffect)
        LoadBar.localScale = new Vector3((NextEffect-Time.time)/MaxCooldown,1,1);
     else
        LoadBar.localScale = new Vector3(0,1,1);
      }
    }
}
