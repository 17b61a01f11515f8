/*
 * Holds app-wide constants and the user's saved settings, reached through the scene object named
 * "AppConfig". loadData loads the settings file, then the profiles, then applies the selected
 * profile's text language, which needs the profiles loaded first. load also refreshes the stored
 * Device, replacing it when it asks for renewal or the app version has changed.
 */
using UnityEngine;

[System.Serializable]
public class AppConfig : MonoBehaviour {

    public static int AppDeviceTypeGooglePlay = 1;
    public static int AppDeviceTypeSamsung = 2;
    public static int AppDeviceTypeIOS = 3;
    public static int AppDeviceType = AppDeviceTypeGooglePlay;
    public static int App_DataVersion = 1110;
    public static string App_CurrentVersion = "1.11";
    public static string App_DateTimeFormat = "dd-MM-yyyy HH:mm:ss";
    public static string App_ServerIP = "www.server.example/LearnChineseWords";
    private static string UserConfigFileName = "UserConfig.dat";




    /// <summary>
    /// Searches the scene on every access. An object named "AppConfig" must exist: Find returns
    /// null otherwise, and the GetComponent call on it throws.
    /// </summary>
    public static AppConfig currentAppConfig {
        get {
            return GameObject.Find("AppConfig").GetComponent<AppConfig>();
        }
    }

    public static UserConfig userConfig {
        get {
            if (currentAppConfig != null) {
                return currentAppConfig._userConfig;
            }
            return null;
        }
    }

    public static Device device {
        get {
            if (userConfig != null) {
                return userConfig.device;
            }
            return null;
        }
    }





    public Font appFont_sc;
    public Font appFont_tc;
    
    public string fonts;

    private UserConfig _userConfig;

    public void save() {
        Storage.save(UserConfigFileName, _userConfig);
    }

    public void load() {

        _userConfig = Storage.loadSave<UserConfig>(UserConfigFileName);

        // With no saved file, a fresh UserConfig starts with an empty device id. It takes this
        // device's identifier and the current app version and is written out at once.
        if (_userConfig == null) {
            _userConfig = new UserConfig();

            if (_userConfig.registerDeviceID.Equals(string.Empty)) {
                _userConfig.registerDeviceID = SystemInfo.deviceUniqueIdentifier;
            }

            _userConfig.app_Version = App_CurrentVersion;

            save();
        } else {

            // An older saved dataVersion is raised to App_DataVersion; the change stays in memory
            // until save is called.
            if (_userConfig.dataVersion < App_DataVersion) {
                _userConfig.dataVersion = App_DataVersion;
            }
        }
        

        //---version!----
        if (_userConfig.device.GUIDReady) {
            // A ready GUID is kept unless the device asks for renewal or the saved app version
            // differs from App_CurrentVersion. In either case the version is updated and a new
            // Device is created and asked for a GUID. Without a ready GUID, the existing device is
            // asked again.
            if (_userConfig.device.checkRenew() ||
                !_userConfig.app_Version.Equals(App_CurrentVersion)) {
                _userConfig.app_Version = App_CurrentVersion;
                userConfig.device = new Device();
                userConfig.device.getGUID();
            }
        } else {
            _userConfig.device.getGUID();
        }
        
        //---version!----
    }

    public static void saveData() {
        currentAppConfig.save();
    }

    public static void loadData() {
        currentAppConfig.load();
        Profile.loadSave();
        AppLanguageManager.updateLang(Profile.selectedProfile.profileConfig.textLang);
    }

}
