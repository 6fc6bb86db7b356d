namespace SecureClientCore.Local.Enums
{
    /// <summary>
    /// Where an interaction log's XML comes from, which decides how CandidateInteractionLogs reads its item and
    /// event type. FromJavascript is 0, so an unset value selects it.
    /// </summary>
    public enum EFlashCommunicationTypes
    {
        FromJavascript = 0,
        FromFlash = 1,
        FromJavascriptSuccessCallback = 2,

        /// <summary>The page's navigation calls (ajax).</summary>
        FCT_AJAX = FromJavascript,

        /// <summary>Server message events: &lt;serverEvent eventType="N"&gt;, read like a callback's reply.</summary>
        System = FromJavascriptSuccessCallback,

        /// <summary>External tool events: &lt;externalToolEvent eventType="N"&gt;, read like a callback's reply.</summary>
        CandidateInteraction = FromJavascriptSuccessCallback
    }
}
