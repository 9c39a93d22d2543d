/*
 * Transform sync where server authority is turned off, so the owning client's position and
 * rotation are the ones shared with the rest of the session.
 */
using Unity.Netcode.Components;
using UnityEngine;

public class ClientNetworkTransform : NetworkTransform
{
    // Client change their owner object's value of Transform -> Server auto replicate to other clients
    protected override bool OnIsServerAuthoritative()
    {
        return false;
    }
}
