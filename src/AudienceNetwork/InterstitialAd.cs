/*
 * Declares the interstitial ad callback shapes: public ones without an id and internal ones that
 * also carry an integer uniqueId.
 */
using UnityEngine;

namespace AudienceNetwork {
    public delegate void FBInterstitialAdBridgeCallback();
    public delegate void FBInterstitialAdBridgeErrorCallback(string error);

    internal delegate void FBInterstitialAdBridgeErrorExternalCallback(int uniqueId, string error);
    internal delegate void FBInterstitialAdBridgeExternalCallback(int uniqueId);
}
