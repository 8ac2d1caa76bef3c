// Stand-in for the IGAWorks / Adbrix / LiveOps plug-ins (Android and iOS parts): every call is accepted and recorded in IgaworksUnityPluginAOS.Calls; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace IgaworksUnityAOS
{
    public static class IgaworksUnityPluginAOS
    {
        /// <summary>Every call made to these plug-ins, as "Part.method(arg, ...)", oldest first.</summary>
        public static readonly List<string> Calls = new List<string>();
        public static void Record(string call, params object[] args) { Calls.Add(call + "(" + string.Join(", ", args) + ")"); }

        public static void InitPlugin() { Record("InitPlugin"); }
        public static System.Action OnLiveOpsCancelPopupBtnClick;
        public static System.Action<bool> OnRequestPopupResource;

        public static class Common
        {
            public static void setUserId(string userId) { Record("Common.setUserId", userId); }
            public static void startSession() { Record("Common.startSession"); }
            public static void endSession() { Record("Common.endSession"); }
        }

        public static class Adbrix
        {
            public enum Currency { KR_KRW }
            public static void firstTimeExperience(string name) { Record("Adbrix.firstTimeExperience", name); }
            public static void retention(string name) { Record("Adbrix.retention", name); }
            public static void retention(string name, string param) { Record("Adbrix.retention", name, param); }
            public static void purchase(string orderId, string productId, string productName, double price, int quantity, Currency currency, string category)
            {
                Record("Adbrix.purchase", orderId, productId, productName, price, quantity, currency, category);
            }
        }

        public static class LiveOps
        {
            public static void setLiveOpsPopupEventListener() { Record("LiveOps.setLiveOpsPopupEventListener"); }
            public static void initialize() { Record("LiveOps.initialize"); }
            // there are no pop-up resources to fetch, so the request reports success at once
            public static void requestPopupResource() { Record("LiveOps.requestPopupResource"); if (OnRequestPopupResource != null) OnRequestPopupResource(true); }
            public static void setNotificationIconStyle(string smallIcon, string largeIcon, string color) { Record("LiveOps.setNotificationIconStyle", smallIcon, largeIcon, color); }
            public static void showPopUp(string spaceKey) { Record("LiveOps.showPopUp", spaceKey); }
            public static void enableService(bool enable) { Record("LiveOps.enableService", enable); }
            public static void resume() { Record("LiveOps.resume"); }
            public static void setNormalClientPushEvent(long delaySeconds, string body, int eventId, bool alwaysShow) { Record("LiveOps.setNormalClientPushEvent", delaySeconds, body, eventId, alwaysShow); }
            public static void cancelClientPushEvent(int eventId) { Record("LiveOps.cancelClientPushEvent", eventId); }
        }
    }
}

public class IgaworksCorePluginIOS : MonoBehaviour { }

public class AdBrixPluginIOS : MonoBehaviour
{
    public static void FirstTimeExperience(string name) { IgaworksUnityAOS.IgaworksUnityPluginAOS.Record("AdBrixPluginIOS.FirstTimeExperience", name); }
    public static void Retention(string name) { IgaworksUnityAOS.IgaworksUnityPluginAOS.Record("AdBrixPluginIOS.Retention", name); }
    public static void RetentionWithParam(string name, string param) { IgaworksUnityAOS.IgaworksUnityPluginAOS.Record("AdBrixPluginIOS.RetentionWithParam", name, param); }
}

public class LiveOpsPluginIOS : MonoBehaviour
{
    public static void LiveOpsSetRemotePushEnable(bool enable) { IgaworksUnityAOS.IgaworksUnityPluginAOS.Record("LiveOpsPluginIOS.LiveOpsSetRemotePushEnable", enable); }
}
