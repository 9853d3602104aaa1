using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// The session events of an entry and their settings. Serializable: its serialized text is what the
/// remembered approval of risky events hashes.
/// </summary>
public class ConnectionEvents
{
    public ConnectionEventInfo BeforeConnectionEventInfo { get; set; } = new();

    public ConnectionEventInfo AfterConnectionEventInfo { get; set; } = new();

    public ConnectionEventInfo BeforeDisconnectionEventInfo { get; set; } = new();

    public ConnectionEventInfo AfterDisconnectionEventInfo { get; set; } = new();

    [XmlIgnore]
    public ConnectionEventType BeforeConnectionEvent
    {
        get => BeforeConnectionEventInfo.EventType;
        set => BeforeConnectionEventInfo.EventType = value;
    }

    [XmlIgnore]
    public ConnectionEventType AfterConnectionEvent
    {
        get => AfterConnectionEventInfo.EventType;
        set => AfterConnectionEventInfo.EventType = value;
    }

    [XmlIgnore]
    public ConnectionEventType BeforeDisconnectionEvent
    {
        get => BeforeDisconnectionEventInfo.EventType;
        set => BeforeDisconnectionEventInfo.EventType = value;
    }

    [XmlIgnore]
    public ConnectionEventType AfterDisconnectionEvent
    {
        get => AfterDisconnectionEventInfo.EventType;
        set => AfterDisconnectionEventInfo.EventType = value;
    }

    public int[] BeforeConnectionPortKnocks { get; set; }

    /// <summary>
    /// Seconds between two knocks.
    /// </summary>
    public int BeforeConnectionPortKnockInterval { get; set; }

    public PortKnockProtocol BeforeConnectionPortKnockProtocol { get; set; }

    public int BeforeConnectionPortKnockVerboseLevel { get; set; }

    public int[] AfterDisconnectionPortKnocks { get; set; }

    /// <summary>
    /// Seconds between two knocks.
    /// </summary>
    public int AfterDisconnectionPortKnockInterval { get; set; }

    public PortKnockProtocol AfterDisconnectionPortKnockProtocol { get; set; }

    public int AfterDisconnectionPortKnockVerboseLevel { get; set; }

    public BeforeConnectionPowerOnMode BeforeConnectionPowerOnMode { get; set; }

    public string BeforeConnectionWOLMacAddress { get; set; }

    public int BeforeConnectionWOLRetryCount { get; set; }

    /// <summary>
    /// Milliseconds one port scan waits for the host.
    /// </summary>
    public int BeforeConnectionWOLPortScanTimeout { get; set; } = 1000;

    public bool BeforeConnectionPromptMessageLate { get; set; }

    public EventMessagePromptMode BeforeConnectionMessagePromptMode { get; set; }

    public string BeforeConnectionPromptMessage { get; set; }

    public string BeforeConnectionPassCode { get; set; }

    /// <summary>
    /// The value typed at the input-dialog prompt, kept for the session only.
    /// </summary>
    [XmlIgnore]
    public ValueTuple<bool, string> BeforeConnectionPromptVariable { get; set; }

    public bool AfterConnectionTypingMacroEnabled { get; set; }

    public AfterConnectionMacroMode AfterConnectionMode { get; set; }

    public string AfterConnectionTypingMacro { get; set; }

    public string AfterConnectionTypingMacroID { get; set; }

    /// <summary>
    /// Seconds before the typing macro starts.
    /// </summary>
    public int AfterConnectionTypingMacroInitialDelay { get; set; }

    /// <summary>
    /// Milliseconds between two typed keys.
    /// </summary>
    public int AfterConnectionTypingMacroDelayValue { get; set; }

    /// <summary>
    /// Milliseconds after each named key such as {ENTER}.
    /// </summary>
    public int AfterConnectionTypingMacroCommandDelayValue { get; set; }

    public ConnectionEventInfo GetBeforeConnectEvent() => BeforeConnectionEventInfo;

    public ConnectionEventInfo GetAfterConnectEvent() => AfterConnectionEventInfo;

    public ConnectionEventInfo GetBeforeDisconnectEvent() => BeforeDisconnectionEventInfo;

    public ConnectionEventInfo GetAfterDisconnectEvent() => AfterDisconnectionEventInfo;
}
