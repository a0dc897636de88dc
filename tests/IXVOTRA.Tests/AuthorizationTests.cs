using System.IO;
using IXVOTRA.BLL.AuthoriaztionManager;
using IXVOTRA.Common;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.NngComm.BusinessModel.SysData;

namespace IXVOTRA.Tests;

// Tests that point ConfigDefine.ConfigPath_Current_Mfr elsewhere must share this collection.
[Collection("MfrConfigPath")]
public class AuthorizationTests : IDisposable
{
    private const string SN = "SN0001", Model = "M1";

    private readonly AuthorizationExpirationManager _manager;
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "auth-" + Guid.NewGuid().ToString("N"));
    private readonly string _oldMfr = ConfigDefine.ConfigPath_Current_Mfr;

    public AuthorizationTests()
    {
        // The expiry dates are saved to the manufacturer config folder: a temporary one here.
        ConfigDefine.ConfigPath_Current_Mfr = _dir;
        _manager = AuthorizationExpirationManager.Entity;
        _manager.ResetAllDate();
        _manager.Enable = true;
        AuthorizationExpirationConfig.Entity.AdvancePrompt = 3;
    }

    public void Dispose()
    {
        ConfigDefine.ConfigPath_Current_Mfr = _oldMfr;
        if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
    }

    // What the product screen does: the typed code is accepted only when it equals the code for the ID code.
    private bool Enter(string idCode, string typed)
    {
        if (typed != _manager.GetAuthorizationCode(idCode)) return false;
        _manager.AuthorizePromptDate();
        return true;
    }

    private static string RightCode(string idCode) => HOTPAlgorithm.GenerateOTPCode(idCode, idCode, 8).ToString("D8");

    [Fact]
    public void DatesAreAuthorizedOnlyWithTheRightCode()
    {
        DateTime today = DateTime.Today;
        _manager.SetSingleDate(0, today.AddDays(-1));
        _manager.SetSingleDate(1, today.AddDays(2));
        _manager.SetSingleDate(2, today.AddDays(30));

        // One date reached, one within the prompt days, three set: the ID code carries the counts.
        Assert.True(_manager.IsNeedPassword);
        Assert.True(_manager.isNeedPrompt);
        Assert.Equal(1, _manager.UnauthorizedReachCount);
        Assert.Equal(1, _manager.UnauthorizedPromptCount);
        string idCode = _manager.GetIDCode(true, SN, Model);
        Assert.EndsWith("13", idCode);
        Assert.Equal(HOTPAlgorithm.GenerateOTPCode(SN + today.AddDays(-1).ToShortDateString(), Model, 6), int.Parse(idCode) / 100);

        string right = RightCode(idCode);
        string wrong = right.Substring(0, 7) + (char)('0' + (right[7] - '0' + 1) % 10);
        Assert.False(Enter(idCode, wrong));
        Assert.False(Enter(idCode, RightCode(_manager.GetIDCode(true, "other", Model))));
        Assert.False(_manager.GetDateAuthorizedState(0));
        Assert.True(_manager.IsNeedPassword);

        // The right code authorizes the reached date only; the next one is still to be prompted.
        Assert.True(Enter(idCode, right));
        Assert.True(_manager.GetDateAuthorizedState(0));
        Assert.False(_manager.GetDateAuthorizedState(1));
        Assert.False(_manager.IsNeedPassword);
        Assert.True(_manager.isNeedPrompt);
        Assert.EndsWith("23", _manager.GetIDCode(false, SN, Model));

        idCode = _manager.GetIDCode(false, SN, Model);
        Assert.True(Enter(idCode, RightCode(idCode)));
        Assert.True(_manager.GetDateAuthorizedState(1));
        Assert.Equal(2, _manager.AuthorizeCount);
        Assert.False(_manager.isNeedPrompt);
        Assert.Equal(30, _manager.MinUnauthorizedToPrompt);

        // Turning the system date back moves the dates back with it: the last date is then reached.
        var change = new NngSystemDateChange
        {
            OldSystemDate = new NngSystemDate { Year = today.Year, Month = today.Month, Day = today.Day },
            NewSystemDate = new NngSystemDate { Year = today.AddDays(-40).Year, Month = today.AddDays(-40).Month, Day = today.AddDays(-40).Day },
        };
        _manager.OnDateTimeSettingChanged_Handler(change);
        Assert.True(_manager.IsNeedPassword);
        Assert.Equal(today.AddDays(30), _manager.Max_Reach);
    }
}
