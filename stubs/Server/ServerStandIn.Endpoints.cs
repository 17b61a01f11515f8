// Stand-in of the app's web server: the answers to the .asp/.aspx posts of src/, each read as
// {"result":{"code":...,...}} by the caller, with only the keys the callers read. The "success" code is
// the one each caller tests: 0 for Device/DeviceHistory/DeviceAction/Member*, 1 for DeviceCurrency,
// DeviceToken, CheckUpdate*, GetBooksPromotion, GetCampaign5 and PaymentVerify*.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Server
{
    public sealed partial class ServerStandIn
    {
        /// <summary>The app's date format for posted dates (AppConfig.App_DateTimeFormat).</summary>
        private const string PostedDateFormat = "dd-MM-yyyy HH:mm:ss";
        /// <summary>Dates are answered as "yyyy-MM-dd HH:mm:ss", which the app's DateTime.TryParse reads in any culture.</summary>
        private const string AnsweredDateFormat = "yyyy-MM-dd HH:mm:ss";

        private static readonly string[] UpdateKinds = { "Books", "Words", "Previews", "Others", "Roots" };

        /// <summary>The "result" object for a POST, or null when the endpoint is unknown (404).</summary>
        private Dictionary<string, object> Answer(string endpoint, Dictionary<string, string> form)
        {
            string name = endpoint.ToLowerInvariant();
            switch (name)
            {
                case "device.asp": return DeviceGuid(form);
                case "devicehistory.asp": return DeviceLog(form, _deviceHistories);
                case "deviceaction.asp": return DeviceLog(form, _deviceActions);
                case "devicecurrency.asp": return DeviceValue(form, "Currency", _currencies);
                case "devicetoken.asp": return DeviceValue(form, "DeviceToken", _tokens);
                case "memberregister.asp": return MemberRegister(form);
                case "memberverifystatus.asp": return MemberVerifyStatus(form);
                case "memberprofile.asp": return MemberProfile(form);
                case "memberprofilehistory.asp": return MemberProfileHistory(form);
                case "checkupdate.asp":
                case "checkupdate_googleplay.asp":
                case "checkupdate_samsung.asp": return CheckUpdate(form);
                case "paymentverify_googleplay.aspx":
                case "paymentverify_android.aspx":
                case "paymentverifyv2.aspx": return PaymentVerify(endpoint, form);
                case "getbookspromotion.asp": return BooksPromotion(form);
                case "getcampaign5.asp": return Campaign(form);
                default: return null;
            }
        }

        private static string Field(Dictionary<string, string> form, string name)
        {
            return form.TryGetValue(name, out string value) && value != null ? value : string.Empty;
        }

        private static int IntField(Dictionary<string, string> form, string name)
        {
            int.TryParse(Field(form, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value);
            return value;
        }

        private static DateTime DateField(Dictionary<string, string> form, string name)
        {
            string text = Field(form, name);
            if (DateTime.TryParseExact(text, PostedDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date)
                || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return date;
            }
            return DateTime.MinValue;
        }

        private static Dictionary<string, object> Code(int code, string message = null)
        {
            Dictionary<string, object> result = new Dictionary<string, object> { { "code", code } };
            if (message != null)
            {
                result.Add("message", message);
            }
            return result;
        }

        // ---------------------------------------------------------------- devices (Device.cs, NotificationRequest.cs)

        private sealed class DeviceState
        {
            public string GUID;
            public int GUIDVersion;
            public Dictionary<string, string> Info;
        }

        private static readonly string[] DeviceInfoFields = { "Type", "Version", "Model", "ScreenRes", "DeviceVecdorUID", "AppVersion", "AppStore" };

        private readonly Dictionary<string, DeviceState> _devices = new Dictionary<string, DeviceState>();
        private readonly List<IReadOnlyDictionary<string, string>> _deviceHistories = new List<IReadOnlyDictionary<string, string>>();
        private readonly List<IReadOnlyDictionary<string, string>> _deviceActions = new List<IReadOnlyDictionary<string, string>>();
        private readonly Dictionary<string, string> _currencies = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();

        /// <summary>Device.asp: DeviceID plus Type, Version, Model, ScreenRes, DeviceVecdorUID, Location, Token, AppStore
        /// → code 0, GUID (kept per DeviceID), GUIDVersion (one more each time the device's information changed).</summary>
        private Dictionary<string, object> DeviceGuid(Dictionary<string, string> form)
        {
            string deviceId = Field(form, "DeviceID");
            if (deviceId.Length == 0)
            {
                return Code(1, "DeviceID missing");
            }
            lock (_gate)
            {
                if (!_devices.TryGetValue(deviceId, out DeviceState device))
                {
                    device = new DeviceState { GUID = Guid.NewGuid().ToString("D").ToUpperInvariant(), GUIDVersion = 1 };
                    _devices.Add(deviceId, device);
                }
                else if (DeviceInfoFields.Any(f => Field(form, f) != (device.Info.TryGetValue(f, out string old) ? old : string.Empty)))
                {
                    device.GUIDVersion++;
                }
                device.Info = new Dictionary<string, string>(form);
                Dictionary<string, object> result = Code(0);
                result.Add("GUID", device.GUID);
                result.Add("GUIDVersion", device.GUIDVersion.ToString(CultureInfo.InvariantCulture));
                return result;
            }
        }

        /// <summary>DeviceHistory.asp (PageStart, PageNext, TimeEnter, TimeExit, IsCloseApp, AppConfig, GUID, GUIDVersion) and
        /// DeviceAction.asp (Action, Type, Date, Reference, AppConfig, GUID, GUIDVersion) → code 0 when the GUID and version
        /// are ones Device.asp gave, and the entry is kept; else code 1.</summary>
        private Dictionary<string, object> DeviceLog(Dictionary<string, string> form, List<IReadOnlyDictionary<string, string>> store)
        {
            string guid = Field(form, "GUID");
            int version = IntField(form, "GUIDVersion");
            lock (_gate)
            {
                bool known = _devices.Values.Any(d => d.GUID == guid && version >= 1 && version <= d.GUIDVersion);
                if (!known)
                {
                    return Code(1, "Unknown GUID");
                }
                store.Add(new Dictionary<string, string>(form));
                return Code(0);
            }
        }

        /// <summary>DeviceCurrency.asp (Currency) and DeviceToken.asp (DeviceToken), with DeviceID and DeviceOS → code 1 and
        /// the value kept by DeviceID; code 0 when a field is empty.</summary>
        private Dictionary<string, object> DeviceValue(Dictionary<string, string> form, string field, Dictionary<string, string> store)
        {
            string deviceId = Field(form, "DeviceID");
            string value = Field(form, field);
            if (deviceId.Length == 0 || value.Length == 0)
            {
                return Code(0, "DeviceID or " + field + " missing");
            }
            lock (_gate)
            {
                store[deviceId] = value;
            }
            return Code(1);
        }

        /// <summary>Devices known from Device.asp, by DeviceID.</summary>
        public IReadOnlyDictionary<string, ServerDevice> Devices
        {
            get
            {
                lock (_gate)
                {
                    return _devices.ToDictionary(p => p.Key, p => new ServerDevice(p.Key, p.Value.GUID, p.Value.GUIDVersion, new Dictionary<string, string>(p.Value.Info)));
                }
            }
        }

        /// <summary>Accepted DeviceHistory.asp posts (their form fields), in arrival order.</summary>
        public IReadOnlyList<IReadOnlyDictionary<string, string>> DeviceHistories
        {
            get { lock (_gate) { return _deviceHistories.ToList(); } }
        }

        /// <summary>Accepted DeviceAction.asp posts (their form fields), in arrival order.</summary>
        public IReadOnlyList<IReadOnlyDictionary<string, string>> DeviceActions
        {
            get { lock (_gate) { return _deviceActions.ToList(); } }
        }

        /// <summary>Currency posted by each DeviceID (DeviceCurrency.asp).</summary>
        public IReadOnlyDictionary<string, string> Currencies
        {
            get { lock (_gate) { return new Dictionary<string, string>(_currencies); } }
        }

        /// <summary>Push token posted by each DeviceID (DeviceToken.asp).</summary>
        public IReadOnlyDictionary<string, string> DeviceTokens
        {
            get { lock (_gate) { return new Dictionary<string, string>(_tokens); } }
        }

        // ---------------------------------------------------------------- members (RegisterController.cs, Profile.cs, ProfileHistory.cs)

        private sealed class MemberState
        {
            public string Email;
            public string AccessToken;
            public readonly List<string> PendingDevices = new List<string>();
            public readonly List<string> VerifiedDevices = new List<string>();
        }

        private readonly Dictionary<string, MemberState> _members = new Dictionary<string, MemberState>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<int, ServerProfile> _profiles = new Dictionary<int, ServerProfile>();
        private readonly List<ServerHistory> _histories = new List<ServerHistory>();
        private int _lastProfileKey;

        /// <summary>When true, a status poll for a pending registration verifies it first (no e-mail link to click).</summary>
        public bool AutoVerifyMembers { get; set; }

        /// <summary>As the user clicking the e-mail link: the devices that registered this e-mail become verified, and
        /// MemberVerifyStatus.asp then answers code 0 with an access token. False when nothing waits for verification.</summary>
        public bool VerifyMember(string email)
        {
            lock (_gate)
            {
                if (email == null || !_members.TryGetValue(email, out MemberState member) || member.PendingDevices.Count == 0)
                {
                    return false;
                }
                Verify(member);
                return true;
            }
        }

        private static void Verify(MemberState member)
        {
            member.VerifiedDevices.AddRange(member.PendingDevices.Where(d => !member.VerifiedDevices.Contains(d)));
            member.PendingDevices.Clear();
            if (member.AccessToken == null)
            {
                member.AccessToken = Guid.NewGuid().ToString("N");
            }
        }

        private MemberState MemberFor(string email)
        {
            if (!_members.TryGetValue(email, out MemberState member))
            {
                member = new MemberState { Email = email };
                _members.Add(email, member);
            }
            return member;
        }

        /// <summary>Host side: a profile held on the server for this e-mail (the member record is made if missing). Returns its ProfileKey.</summary>
        public int AddProfile(string email, string name, string config, int star = 0, int diamand = 0, int totalTime = 0, string maxLevel = "", DateTime? createDate = null)
        {
            lock (_gate)
            {
                MemberState member = MemberFor(email);
                int key = ++_lastProfileKey;
                _profiles.Add(key, new ServerProfile(key, member.Email, name, config ?? string.Empty, star, diamand, totalTime, maxLevel ?? string.Empty,
                    createDate ?? DateTime.Now, false));
                return key;
            }
        }

        /// <summary>Host side: a finished level held for a profile added before.</summary>
        public void AddHistory(int profileKey, string mission, string missionLevel, int missionSource, int playTime, DateTime completeDate)
        {
            lock (_gate)
            {
                if (!_profiles.ContainsKey(profileKey))
                {
                    throw new ArgumentException("No profile " + profileKey, nameof(profileKey));
                }
                _histories.Add(new ServerHistory(profileKey, mission, missionLevel, missionSource, playTime, completeDate));
            }
        }

        /// <summary>MemberRegister.asp: Email, DeviceID → code 0 and message (the device waits for the e-mail link);
        /// code 1 and message for an e-mail that is empty or has no '@'.</summary>
        private Dictionary<string, object> MemberRegister(Dictionary<string, string> form)
        {
            string email = Field(form, "Email").Trim();
            string deviceId = Field(form, "DeviceID");
            if (email.Length == 0 || !email.Contains('@') || deviceId.Length == 0)
            {
                return Code(1, "Please enter a valid e-mail address.");
            }
            lock (_gate)
            {
                MemberState member = MemberFor(email);
                if (member.VerifiedDevices.Contains(deviceId))
                {
                    return Code(0, "This e-mail address is already verified on this device.");
                }
                if (!member.PendingDevices.Contains(deviceId))
                {
                    member.PendingDevices.Add(deviceId);
                }
                return Code(0, "A confirmation e-mail was sent to " + email + ". Please open its link.");
            }
        }

        /// <summary>MemberVerifyStatus.asp: Email, DeviceID → code 0, message, accessToken, hasProfileData ("1"/"0") when verified;
        /// code 2 and message while waiting for the e-mail link; code 3 and message when this device has no registration
        /// for the e-mail (register again).</summary>
        private Dictionary<string, object> MemberVerifyStatus(Dictionary<string, string> form)
        {
            string email = Field(form, "Email").Trim();
            string deviceId = Field(form, "DeviceID");
            lock (_gate)
            {
                if (email.Length == 0 || !_members.TryGetValue(email, out MemberState member)
                    || (!member.PendingDevices.Contains(deviceId) && !member.VerifiedDevices.Contains(deviceId)))
                {
                    return Code(3, "No registration found for this e-mail address. Please register again.");
                }
                if (AutoVerifyMembers && member.PendingDevices.Contains(deviceId))
                {
                    Verify(member);
                }
                if (!member.VerifiedDevices.Contains(deviceId))
                {
                    return Code(2, "Waiting for the e-mail confirmation. Please open the link in the e-mail.");
                }
                Dictionary<string, object> result = Code(0, "Your e-mail address is verified.");
                result.Add("accessToken", member.AccessToken);
                result.Add("hasProfileData", ProfilesOf(member.Email).Any() ? "1" : "0");
                return result;
            }
        }

        /// <summary>The verified member whose Email and Password (the access token) the post carries, or null.</summary>
        private MemberState SignedIn(Dictionary<string, string> form)
        {
            string email = Field(form, "Email");
            string password = Field(form, "Password");
            if (email.Length > 0 && password.Length > 0 && _members.TryGetValue(email, out MemberState member)
                && member.AccessToken == password)
            {
                return member;
            }
            return null;
        }

        private IEnumerable<ServerProfile> ProfilesOf(string email)
        {
            return _profiles.Values.Where(p => !p.IsDeleted && string.Equals(p.Email, email, StringComparison.OrdinalIgnoreCase)).OrderBy(p => p.ProfileKey);
        }

        private ServerProfile OwnProfile(MemberState member, Dictionary<string, string> form)
        {
            int key = IntField(form, "ProfileKey");
            if (_profiles.TryGetValue(key, out ServerProfile profile) && string.Equals(profile.Email, member.Email, StringComparison.OrdinalIgnoreCase))
            {
                return profile;
            }
            return null;
        }

        /// <summary>MemberProfile.asp (Email and Password required; else code 2):
        /// action=GProfile → code 0, hasData ("1"/"0"), profileData [{ProfileKey, TotalTime, Name, Config, CreateDate}];
        /// action=AProfile (Name, Config, Star, Diamand, TotalTime, MaxLevel, CreateDate) → code 0, profileKey;
        /// action=EProfile (ProfileKey, Name, Config, Star, Diamand, TotalTime, MaxLevel, IsDeleted) → code 0, or 1 for another's/unknown key.</summary>
        private Dictionary<string, object> MemberProfile(Dictionary<string, string> form)
        {
            lock (_gate)
            {
                MemberState member = SignedIn(form);
                if (member == null)
                {
                    return Code(2, "Not signed in.");
                }
                string action = Field(form, "action");
                if (action == "GProfile")
                {
                    List<object> list = ProfilesOf(member.Email).Select(p => (object)new Dictionary<string, object>
                    {
                        { "ProfileKey", p.ProfileKey },
                        { "TotalTime", p.TotalTime },
                        { "Name", p.Name },
                        { "Config", p.Config },
                        { "CreateDate", p.CreateDate.ToString(AnsweredDateFormat, CultureInfo.InvariantCulture) },
                    }).ToList();
                    Dictionary<string, object> result = Code(0);
                    result.Add("hasData", list.Count > 0 ? "1" : "0");
                    result.Add("profileData", list);
                    return result;
                }
                if (action == "AProfile")
                {
                    int key = ++_lastProfileKey;
                    _profiles.Add(key, new ServerProfile(key, member.Email, Field(form, "Name"), Field(form, "Config"), IntField(form, "Star"),
                        IntField(form, "Diamand"), IntField(form, "TotalTime"), Field(form, "MaxLevel"), DateField(form, "CreateDate"), false));
                    Dictionary<string, object> result = Code(0);
                    result.Add("profileKey", key);
                    return result;
                }
                if (action == "EProfile")
                {
                    ServerProfile profile = OwnProfile(member, form);
                    if (profile == null)
                    {
                        return Code(1, "No such profile.");
                    }
                    _profiles[profile.ProfileKey] = profile with
                    {
                        Name = Field(form, "Name"),
                        Config = Field(form, "Config"),
                        Star = IntField(form, "Star"),
                        Diamand = IntField(form, "Diamand"),
                        TotalTime = IntField(form, "TotalTime"),
                        MaxLevel = Field(form, "MaxLevel"),
                        IsDeleted = Field(form, "IsDeleted") == "1",
                    };
                    return Code(0);
                }
                return Code(1, "Unknown action.");
            }
        }

        /// <summary>MemberProfileHistory.asp (Email and Password required; else code 2; the profile must be the member's, else code 1):
        /// action=AHistory (ProfileKey, Mission, MissionLevel, MissionSource, PlayTime, CompateDate) → code 0;
        /// action=GHistory (ProfileKey) → code 0, hasData ("1"/"0"), historyData [{Mission, MissingLevel, MissionSource, PlayTime, CompateDate}]
        /// ("MissingLevel" is the key Profile.cs reads the level back from).</summary>
        private Dictionary<string, object> MemberProfileHistory(Dictionary<string, string> form)
        {
            lock (_gate)
            {
                MemberState member = SignedIn(form);
                if (member == null)
                {
                    return Code(2, "Not signed in.");
                }
                ServerProfile profile = OwnProfile(member, form);
                if (profile == null)
                {
                    return Code(1, "No such profile.");
                }
                string action = Field(form, "action");
                if (action == "AHistory")
                {
                    _histories.Add(new ServerHistory(profile.ProfileKey, Field(form, "Mission"), Field(form, "MissionLevel"),
                        IntField(form, "MissionSource"), IntField(form, "PlayTime"), DateField(form, "CompateDate")));
                    return Code(0);
                }
                if (action == "GHistory")
                {
                    List<object> list = _histories.Where(h => h.ProfileKey == profile.ProfileKey).Select(h => (object)new Dictionary<string, object>
                    {
                        { "Mission", h.Mission },
                        { "MissingLevel", h.MissionLevel },
                        { "MissionSource", h.MissionSource },
                        { "PlayTime", h.PlayTime },
                        { "CompateDate", h.CompleteDate.ToString(AnsweredDateFormat, CultureInfo.InvariantCulture) },
                    }).ToList();
                    Dictionary<string, object> result = Code(0);
                    result.Add("hasData", list.Count > 0 ? "1" : "0");
                    result.Add("historyData", list);
                    return result;
                }
                return Code(1, "Unknown action.");
            }
        }

        public IReadOnlyList<ServerMember> Members
        {
            get
            {
                lock (_gate)
                {
                    return _members.Values.Select(m => new ServerMember(m.Email, m.AccessToken, m.PendingDevices.ToList(), m.VerifiedDevices.ToList())).ToList();
                }
            }
        }

        /// <summary>Every profile held, deleted ones included (IsDeleted), by ProfileKey.</summary>
        public IReadOnlyList<ServerProfile> Profiles
        {
            get { lock (_gate) { return _profiles.Values.OrderBy(p => p.ProfileKey).ToList(); } }
        }

        public IReadOnlyList<ServerHistory> Histories
        {
            get { lock (_gate) { return _histories.ToList(); } }
        }

        // ---------------------------------------------------------------- updates (AppFileDownloader.cs, AppFile.cs)

        /// <summary>CheckUpdate_GooglePlay.asp / CheckUpdate_Samsung.asp / CheckUpdate.asp: DataVersion →
        /// code 1 with Books, Words, Previews, Others, Roots (lists of "version/Kind/file.zip|bytes" for every version folder
        /// of the content folder above DataVersion, oldest first), FileSize (their total bytes) and Config; code 0 when
        /// DataVersion is not a number.</summary>
        private Dictionary<string, object> CheckUpdate(Dictionary<string, string> form)
        {
            if (!int.TryParse(Field(form, "DataVersion"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int dataVersion))
            {
                return Code(0, "DataVersion missing");
            }
            Dictionary<string, List<object>> lists = UpdateKinds.ToDictionary(k => k, k => new List<object>());
            long total = 0;
            if (Directory.Exists(ContentFolder))
            {
                IEnumerable<(int Version, string Folder)> versions = Directory.GetDirectories(ContentFolder)
                    .Select(d => (Ok: int.TryParse(Path.GetFileName(d), NumberStyles.None, CultureInfo.InvariantCulture, out int v), Version: v, Folder: d))
                    .Where(x => x.Ok && x.Version > dataVersion)
                    .OrderBy(x => x.Version)
                    .Select(x => (x.Version, x.Folder));
                foreach ((int version, string folder) in versions)
                {
                    foreach (string kind in UpdateKinds)
                    {
                        string kindFolder = Path.Combine(folder, kind);
                        if (!Directory.Exists(kindFolder))
                        {
                            continue;
                        }
                        foreach (string file in Directory.GetFiles(kindFolder, "*.zip").OrderBy(f => f, StringComparer.Ordinal))
                        {
                            long size = new FileInfo(file).Length;
                            total += size;
                            lists[kind].Add(version.ToString(CultureInfo.InvariantCulture) + "/" + kind + "/" + Path.GetFileName(file) + "|" + size.ToString(CultureInfo.InvariantCulture));
                        }
                    }
                }
            }
            Dictionary<string, object> result = Code(1);
            foreach (string kind in UpdateKinds)
            {
                result.Add(kind, lists[kind]);
            }
            result.Add("FileSize", total);
            result.Add("Config", new Dictionary<string, string>(_config));
            return result;
        }

        // ---------------------------------------------------------------- purchases (PurchaseController.cs, CampaignHelper.cs)

        private readonly Dictionary<string, string[]> _acceptedReceipts = new Dictionary<string, string[]>();
        private readonly List<ServerReceiptCheck> _receiptChecks = new List<ServerReceiptCheck>();

        /// <summary>False (the default): every receipt is answered unverified. True (a test's own call): a receipt is verified
        /// for the productId inside it (Google Play's purchase data, a JSON object with "productId"), else for the posted
        /// productid. Receipts given to AcceptReceipt are verified either way.</summary>
        public bool VerifyReceipts { get; set; }

        /// <summary>A test's own call: this exact receipt is genuine and covers these products.</summary>
        public void AcceptReceipt(string receipt, params string[] productIds)
        {
            lock (_gate)
            {
                _acceptedReceipts[receipt] = productIds ?? Array.Empty<string>();
            }
        }

        /// <summary>PaymentVerify_GooglePlay.aspx / PaymentVerify_Android.aspx / PaymentVerifyV2.aspx: receipt, and for a purchase
        /// productid and IncludeSKU → code 1 and product_id ("|"-separated: the receipt's products, then the IncludeSKU ones)
        /// when verified; code 0 and product_id "" when not.</summary>
        private Dictionary<string, object> PaymentVerify(string endpoint, Dictionary<string, string> form)
        {
            string receipt = Field(form, "receipt");
            List<string> products = new List<string>();
            lock (_gate)
            {
                if (receipt.Length > 0 && _acceptedReceipts.TryGetValue(receipt, out string[] accepted))
                {
                    products.AddRange(accepted);
                }
                else if (receipt.Length > 0 && VerifyReceipts)
                {
                    string inside = ProductIdInReceipt(receipt);
                    products.Add(inside ?? Field(form, "productid"));
                }
                products.RemoveAll(p => string.IsNullOrEmpty(p));
                bool verified = products.Count > 0;
                if (verified)
                {
                    products.AddRange(Field(form, "IncludeSKU").Split('|', ',').Select(s => s.Trim()).Where(s => s.Length > 0));
                    products = products.Distinct().ToList();
                }
                else
                {
                    products.Clear();
                }
                _receiptChecks.Add(new ServerReceiptCheck(endpoint, receipt, verified, products.ToList()));
                Dictionary<string, object> result = Code(verified ? 1 : 0);
                result.Add("product_id", string.Join("|", products));
                return result;
            }
        }

        private static string ProductIdInReceipt(string receipt)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(receipt))
                {
                    if (document.RootElement.ValueKind == JsonValueKind.Object
                        && document.RootElement.TryGetProperty("productId", out JsonElement id) && id.ValueKind == JsonValueKind.String)
                    {
                        return id.GetString();
                    }
                }
            }
            catch (JsonException)
            {
            }
            return null;
        }

        /// <summary>Receipt verifications asked for, in arrival order.</summary>
        public IReadOnlyList<ServerReceiptCheck> ReceiptChecks
        {
            get { lock (_gate) { return _receiptChecks.ToList(); } }
        }

        // ---------------------------------------------------------------- promotions and campaigns (PromotionHelper.cs, CampaignRequest.cs)

        private readonly List<(string Serial, string Book)> _promotions = new List<(string, string)>();
        private readonly List<(string Model, string Book)> _campaigns = new List<(string, string)>();
        private readonly HashSet<string> _campaignTaken = new HashSet<string>();

        /// <summary>Books given free to the device with this android.os.Build.SERIAL (null: every device). None by default.</summary>
        public void AddPromotionBooks(string serial, params string[] bookIds)
        {
            lock (_gate)
            {
                _promotions.AddRange(bookIds.Select(b => (serial, b)));
            }
        }

        /// <summary>A campaign giving these books to devices of this model (null: every model). None by default.</summary>
        public void AddCampaignBooks(string model, params string[] bookIds)
        {
            lock (_gate)
            {
                _campaigns.AddRange(bookIds.Select(b => (model, b)));
            }
        }

        /// <summary>GetBooksPromotion.asp: SERIAL, MODEL → code 1, resultBooks (','-separated book IDs for this serial; "" for none).</summary>
        private Dictionary<string, object> BooksPromotion(Dictionary<string, string> form)
        {
            string serial = Field(form, "SERIAL");
            lock (_gate)
            {
                IEnumerable<string> books = _promotions.Where(p => p.Serial == null || p.Serial == serial).Select(p => p.Book).Distinct();
                Dictionary<string, object> result = Code(1);
                result.Add("resultBooks", string.Join(",", books));
                return result;
            }
        }

        /// <summary>GetCampaign5.asp: SERIAL, MODEL, UID, REAL, PUID →
        /// REAL=0: code 1, mode 0, resultHasCampaign (1 when a campaign covers MODEL);
        /// REAL=1: code 1, mode 1, resultIsFirstGet (1 the first time this device (SERIAL, else UID) takes it), resultBooks (','-separated).</summary>
        private Dictionary<string, object> Campaign(Dictionary<string, string> form)
        {
            string model = Field(form, "MODEL");
            string device = Field(form, "SERIAL");
            if (device.Length == 0)
            {
                device = Field(form, "UID");
            }
            bool real = Field(form, "REAL") == "1";
            lock (_gate)
            {
                List<string> books = _campaigns.Where(c => c.Model == null || c.Model == model).Select(c => c.Book).Distinct().ToList();
                Dictionary<string, object> result = Code(1);
                if (!real)
                {
                    result.Add("mode", 0);
                    result.Add("resultHasCampaign", books.Count > 0 ? 1 : 0);
                    return result;
                }
                bool first = books.Count > 0 && device.Length > 0 && _campaignTaken.Add(device);
                result.Add("mode", 1);
                result.Add("resultIsFirstGet", first ? 1 : 0);
                result.Add("resultBooks", string.Join(",", books));
                return result;
            }
        }
    }
}
