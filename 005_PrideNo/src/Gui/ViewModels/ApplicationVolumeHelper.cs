using System.Collections.Generic;

namespace PrideNo.Gui.ViewModels;

/// <summary>
/// An audio output device as the settings page lists it.
/// </summary>
public class AudioDevice
{
    public string DeviceName { get; set; }

    /// <summary>True for the system's current default output.</summary>
    public bool IsSelected { get; set; }
}

/// <summary>
/// Plain stand-in for the audio-device access the settings page calls (listing outputs, choosing
/// the default one): the repository has no implementation and no device library, so it lists
/// no devices and choosing one does nothing. The settings page then offers no choice.
/// </summary>
public static class ApplicationVolumeHelper
{
    public static List<AudioDevice> GetAllAudioDevices() => [];

    public static void SetDefaultAudioDevice(AudioDevice device)
    {
    }
}
