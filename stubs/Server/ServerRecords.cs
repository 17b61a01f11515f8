// Stand-in of the app's web server: the records it keeps in memory, handed to the host (tests, the example)
// as read-only snapshots so they can check what arrived.
using System;
using System.Collections.Generic;

namespace Server
{
    /// <summary>One request as it arrived: path without the leading '/', e.g. "Device.asp" or
    /// "1200/Books/3.zip"; the method; the form fields (POST body and query string).</summary>
    public sealed record ServerRequest(string Endpoint, string Method, IReadOnlyDictionary<string, string> Form);

    /// <summary>A device known from Device.asp. GUIDVersion grows each time the device posts changed
    /// information (OS version, app version, model, screen, vendor); Info is the last post.</summary>
    public sealed record ServerDevice(string DeviceID, string GUID, int GUIDVersion, IReadOnlyDictionary<string, string> Info);

    /// <summary>A member. PendingDevices registered and wait for the e-mail link (VerifyMember);
    /// VerifiedDevices are answered with AccessToken by MemberVerifyStatus.asp.</summary>
    public sealed record ServerMember(string Email, string AccessToken, IReadOnlyList<string> PendingDevices, IReadOnlyList<string> VerifiedDevices)
    {
        public bool IsVerified => VerifiedDevices.Count > 0;
    }

    /// <summary>A profile held for a member (MemberProfile.asp AProfile/EProfile, or the host's AddProfile).</summary>
    public sealed record ServerProfile(int ProfileKey, string Email, string Name, string Config, int Star, int Diamand,
        int TotalTime, string MaxLevel, DateTime CreateDate, bool IsDeleted);

    /// <summary>A finished level held for a profile (MemberProfileHistory.asp AHistory, or the host's AddHistory).</summary>
    public sealed record ServerHistory(int ProfileKey, string Mission, string MissionLevel, int MissionSource, int PlayTime, DateTime CompleteDate);

    /// <summary>A receipt verification asked for (PaymentVerify_*.aspx) and its answer.</summary>
    public sealed record ServerReceiptCheck(string Endpoint, string Receipt, bool Verified, IReadOnlyList<string> ProductIds);
}
