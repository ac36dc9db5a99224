/*
 * Declares an NFC source that reports availability and raises events carrying an NfcFormsTag when
 * tags appear, connect and disconnect.
 */
using System;

namespace PelneLor.Core
{
    public interface INfcForms
    {
        bool IsAvailable { get; }

        event EventHandler<NfcFormsTag> NewTag;

        event EventHandler<NfcFormsTag> TagConnected;

        event EventHandler<NfcFormsTag> TagDisconnected;
    }
}
