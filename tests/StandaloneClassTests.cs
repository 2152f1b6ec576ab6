/*
 * Five xUnit facts each build one object or call one static helper directly, with no host process,
 * and check what it returns: encrypted text coming back, messages rebuilt from split byte chunks,
 * rights kept through JSON, operator results and rule labels.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Xunit;

// Classes tested on their own, without the host: encryption, the socket frame, user rights, operators and search rules.
public class StandaloneClassTests
{
    [Fact]
    public void Encryption_DecryptsWhatItEncrypted()
    {
        string secret = Encryption.Encrypt("编辑密码 1234");
        Assert.NotEqual("编辑密码 1234", secret);
        Assert.Equal("编辑密码 1234", Encryption.Decrypt(secret));
    }

    [Fact]
    public void SocketFrame_SplitsTwoMessagesSentInOneChunk()
    {
        var got = new List<string>();
        var sri = new SocketReceive.SocketReceiveInfo();
        sri.E_OnReceiveEnd += s => got.Add(s.GetContont());
        var chunk = new List<byte>(SocketReceive.GetSendBytes("[T]{\"a\":1}[T]"));
        chunk.AddRange(SocketReceive.GetSendBytes("第二条"));
        // The first 5 bytes alone complete no message, so no end event may fire yet; the rest
        // holds the end of the first message and all of the second, and both events must fire in
        // send order.
        sri.AddBytes(chunk.GetRange(0, 5).ToArray());
        Assert.Empty(got);
        sri.AddBytes(chunk.GetRange(5, chunk.Count - 5).ToArray());
        Assert.Equal(new[] { "[T]{\"a\":1}[T]", "第二条" }, got);
    }

    [Fact]
    public void UserInfo_AdministratorRightsSurviveTheJsonRoundTrip()
    {
        var ui = new UserInfo { id = "u1", name = "玩家", admInfo = new UserInfo.AdministratorInfo { el = true } };
        var back = JsonConvert.DeserializeObject<UserInfo>(JsonConvert.SerializeObject(ui));
        Assert.Equal("玩家", back.name);
        // Only el was set, so level editing is allowed while PM deletion and the isAdministrator
        // flag stay false after the round trip.
        Assert.True(back.CanEditLevel());
        Assert.False(back.CanDeletePM());
        Assert.False(back.isAdministrator);
        Assert.False(new UserInfo().CanEditLevel());
    }

    [Fact]
    public void Operators_ComputeByTheirChosenSymbol()
    {
        var ao = new ArithmeticOperator();
        // A new ArithmeticOperator is expected to add, so 3 and 4 give 7; after value is set to
        // "%", 7 and 3 give 1.
        Assert.Equal(7, ao.GetInter(3, 4));
        ao.value = "%";
        Assert.Equal(1, ao.GetInter(7, 3));
        var co = new ComparisonOperator2 { value = "!=" };
        Assert.False(co.Get(true));
        var s = new AO_String { value = "-" };
        Assert.Equal("ba", s.Get("a", "b"));
    }

    [Fact]
    public void SearchRules_NamesTextRulesAndTheirLabels()
    {
        var r = new SearchRules("author", "c", "x");
        Assert.True(r.isText);
        Assert.Equal("作者", r.GetTypeName());
        Assert.Equal("包含", r.GetOPName());
        // A rule made with two arguments on "lc" is not a text rule, and the text rule r returns
        // the "zz" it is given unchanged.
        Assert.False(new SearchRules("lc", ">").isText);
        Assert.Equal("zz", r.GetSearchRulesText("zz"));
    }
}
