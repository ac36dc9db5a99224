/*
 * Defines communication states for a device and for NFC, running from offline and idle through
 * specific read, write and pathThroug phases.
 */
namespace PelneLor.Core.Model
{
    /// <summary>
    /// No member has an explicit value, so numbering follows declaration order: offline is 0 and
    /// readingSensorStates is 16.
    /// </summary>
    public enum DeviceCommunicationState
    {
        offline,
        idle,
        deviceStartingUp,
        readingEEpromStart,
        readingConfiguration,
        readingManualValues,
        readingAnalogValues,
        readingControlValues,
        writingEEpromStart,
        writingConfiguration,
        writingManualValues,
        writingAnalogValues,
        writingControlValues,
        writingEEpromFinalize,
        readingActualValues,
        searchingSensors,
        readingSensorStates
    }

    /// <summary>
    /// Numbered 0 to 7 in order; the pathThroug states separate on, off, and off by timeout.
    /// </summary>
    public enum NFCCommunicationState
    {
        offline,
        idle,
        tagAuth,
        pathThrougmodeOn,
        pathThrougmodeOff,
        pathThrougmodeOffTimeout,
        writeStream,
        readStream
    }
}
