/*
 * Keeps user settings in the StorageData base through getData and setData, with each property
 * reading and writing the slot for its TAG number. The constructor writes defaults for a new
 * config. hasRegistered ties the stored registration to the current device identifier and changes
 * stored values when they do not match. maxCreateProfile derives the profile limit from it.
 */
using UnityEngine;

[System.Serializable]
public class UserConfig : StorageData {

    /// <summary>
    /// Values stored in tesxLocalized and backgroundMusic; the music values are 1 for not muted and
    /// 0 for muted.
    /// </summary>
    public static readonly int TextLocalized_HongKong = 0;
    public static readonly int TextLocalized_Taiwan = 1;
    public static readonly int TextLocalized_China = 2;
    public static readonly int BackgroundMusic_Mute_NO = 1;

    public static readonly int BackgroundMusic_Mute_YES = 0;

    /// <summary>
    /// Slot keys for the properties below; changing a number makes that property read and write a
    /// different slot.
    /// </summary>
    private static readonly int TAG_TextLocalized = 0;
    private static readonly int TAG_BackgroundMusic = 1;
    private static readonly int TAG_RegisterEmail = 2;
    private static readonly int TAG_RegisterPassword = 3;
    private static readonly int TAG_RegisterDeviceID = 4;
    private static readonly int TAG_ProfileIndex = 5;
    private static readonly int TAG_HasPreviousProfile = 6;
    private static readonly int TAG_Device = 7;
    private static readonly int TAG_AppVersion = 8;
    private static readonly int TAG_DataVersion = 9;

    public int tesxLocalized {
        get {
            return getData<int>(TAG_TextLocalized);
        }
        set {
            setData(TAG_TextLocalized, value);
        }
    }

    public int backgroundMusic {
        get {
            return getData<int>(TAG_BackgroundMusic);
        }
        set {
            setData(TAG_BackgroundMusic, value);
        }
    }
    public string registerEmail {
        get {
            return getData<string>(TAG_RegisterEmail);
        }
        set {
            setData(TAG_RegisterEmail, value);
        }
    }

    public string registerPassword {
        get {
            return getData<string>(TAG_RegisterPassword);
        }
        set {
            setData(TAG_RegisterPassword, value);
        }
    }

    public string registerDeviceID {
        get {
            return getData<string>(TAG_RegisterDeviceID);
        }
        set {
            setData(TAG_RegisterDeviceID, value);
        }
    }

    public int profileIndex {
        get {
            return getData<int>(TAG_ProfileIndex);
        }
        set {
            setData(TAG_ProfileIndex, value);
        }
    }

    public bool hasPreviousProfile {
        get {
            return getData<bool>(TAG_HasPreviousProfile);
        }
        set {
            setData(TAG_HasPreviousProfile, value);
        }
    }
    /// <summary>
    /// When the slot holds no Device, the getter stores a new one and returns it by reading the
    /// property again.
    /// </summary>
    public Device device {
        get {
            Device d = getData<Device>(TAG_Device);
            if (d == null) {
                device = new Device();
                return device;
            }
            return d;
        }
        set {
            setData(TAG_Device, value);
        }
    }

    public string app_Version {
        get {
            return getData<string>(TAG_AppVersion);
        }
        set {
            setData(TAG_AppVersion, value);
        }
    }

    public int dataVersion {
        get {
            return getData<int>(TAG_DataVersion);
        }
        set {
            setData(TAG_DataVersion, value);
        }
    }


    /// <summary>
    /// Registered means the stored device id matches this device and both email and password are
    /// non-empty. On a mismatch the getter clears the stored password and adopts this device's id,
    /// so later reads still return false until a password is stored again.
    /// </summary>
    public bool hasRegistered {
        get {
            bool hasRegistered = registerDeviceID.Equals(SystemInfo.deviceUniqueIdentifier);

            if (hasRegistered) {
                if (registerEmail.Length == 0 || registerPassword.Length == 0) {
                    hasRegistered = false;
                }
            } else {
                registerPassword = string.Empty;
                registerDeviceID = SystemInfo.deviceUniqueIdentifier;
            }

            return hasRegistered;
        }
    }

    /// <summary>
    /// Allows 99 profiles when registered, otherwise 1; reading it runs hasRegistered and its side
    /// effects.
    /// </summary>
    public int maxCreateProfile {
        get {
            if (hasRegistered) {
                return 99;
            }
            return 1;
        }
    }

    /// <summary>
    /// Defaults: Hong Kong text, music not muted, empty registration fields, no previous profile,
    /// profileIndex -1 and the current data version.
    /// </summary>
    public UserConfig() {
		tesxLocalized = TextLocalized_HongKong;
        backgroundMusic = BackgroundMusic_Mute_NO;
        registerEmail = string.Empty;
        registerPassword = string.Empty;
        registerDeviceID = string.Empty;
        hasPreviousProfile = false;
        profileIndex = -1;
        dataVersion = AppConfig.App_DataVersion;
    }
}
