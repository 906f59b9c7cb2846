/*
 * Defines the kinds of attack and a serializable bundle of attack settings: mode, knockback,
 * bullet object, bullet force and duration.
 */
using System;
using UnityEngine;

[System.Serializable]
public enum AttackMode
{
    Normal,
    Beam,
    Wave
}

[System.Serializable]
public struct Attack
{
    public AttackMode attackMode;
    public float Knockback;
    public GameObject Bullet;
    public float BulletForce;
    public float Duration;
}
