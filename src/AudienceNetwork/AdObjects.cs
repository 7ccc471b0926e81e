using UnityEngine;
using UnityEngine.UI;

namespace AudienceNetwork {
     /// <summary>
     /// Ad sizes that currently supported by Facebook Audience Network
     /// </summary>
    public enum AdSize {
        BANNER_HEIGHT_50,
        BANNER_HEIGHT_90,
        RECTANGLE_HEIGHT_250,
    }

    internal interface IAdSettingsBridge {
        void addTestDevice(string deviceID);
        void setUrlPrefix(string urlPrefix);
    }
}
