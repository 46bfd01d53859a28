using Unity.Netcode.Components;
using UnityEngine;

namespace Unity.Multiplayer.Samples.Utilities.ClientAuthority
{
    /// <summary>
    /// A client authoritative version of <see cref="NetworkTransform"/>
    /// </summary>
    [DisallowMultipleComponent]
    public class ClientNetworkTransform : NetworkTransform
    {
        /// <inheritdoc/>
        protected override bool OnIsServerAuthoritative()
        {
            // Returning false lets the owning client, not the server, drive the transform.
            return false;
        }
    }
}
