/*
 * Animator sync where the owning client, not the server, drives animation state, because server
 * authority is turned off.
 */
using Unity.Netcode.Components;
using UnityEngine;

public class ClientNetworkAnimator : NetworkAnimator
{
    protected override bool OnIsServerAuthoritative()
    {
        return false;
    }
}
