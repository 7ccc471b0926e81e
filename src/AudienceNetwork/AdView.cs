/*
 * Declares the callback shapes for ad views: public ones without an id and internal ones that also
 * carry an integer uniqueId.
 */
using UnityEngine;

namespace AudienceNetwork {
    public delegate void FBAdViewBridgeCallback();
    public delegate void FBAdViewBridgeErrorCallback(string error);

    internal delegate void FBAdViewBridgeErrorExternalCallback(int uniqueId, string error);
    internal delegate void FBAdViewBridgeExternalCallback(int uniqueId);
}
