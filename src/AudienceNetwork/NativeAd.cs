/*
 * Declares the native ad callback shapes, including one that reports validation as a bool, plus
 * internal variants that also carry an integer uniqueId.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AudienceNetwork {
    public delegate void FBNativeAdBridgeCallback();
    public delegate void FBNativeAdBridgeErrorCallback(string error);
    public delegate void FBNativeAdHandlerValidationCallback(bool success);
    internal delegate void FBNativeAdBridgeErrorExternalCallback(int uniqueId, string error);
    internal delegate void FBNativeAdBridgeExternalCallback(int uniqueId);
}
