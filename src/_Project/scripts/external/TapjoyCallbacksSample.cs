using System.Diagnostics.CodeAnalysis;

namespace TapjoyUnity
{
    /// <summary>
    /// To learn more about implementing these callbacks refer to the Tapjoy Unity API reference:
    /// https://ltv.tapjoy.com/sdk/docs/unity/index.html#pgs-page-109
    ///
    /// To learn more about the Tapjoy Runtime Callbacks refer to the following API reference document:
    /// https://ltv.tapjoy.com/sdk/docs/unity/class_tapjoy_unity_1_1_tapjoy_runtime_callbacks.html
    /// </summary>
    public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
    {
        /// <summary>
        /// This is sample code only - our Unity SDK does not support the Fyber OS directly in Unity.
        /// </summary>
        /// <returns>String.Empty</returns>
        [SuppressMessage("ReSharper", "RedundantOverriddenMember", Justification = "Explicit virtual for client-binary sample code")]
        public override string GetFyberUserId()
        {
            // Always returns an empty string, never null, so callers of this sample override get
            // no user id.
            return string.Empty;
        }
    }
}
