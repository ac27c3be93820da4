/*
 * Integration tests for a local web server that shares the library's SQLite database. SetUp gives
 * each test a fresh user whose nickname, email and homepage share a tick-based suffix. The tests
 * then check the project page's links, error logging for an unknown project, and refusal messages
 * on the registration form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using NUnit.Framework;
using QuasaLia.WADAL;
using QuasaLia.WADAL.Users;

public class Tests
{
    const string Url = "http://127.0.0.1:8080/Account/LoginFromBack.aspx?ProjectID=";
    const string Log = "../src/App_Data/error.log";
    readonly HttpClient client = new HttpClient();
    readonly User users = new User();
    string n;
    int uid;

    [SetUp]
    public void AddUser()
    {
        AppDomain.CurrentDomain.SetData("DataDirectory", "../src/App_Data");
        n = DateTime.Now.Ticks.ToString();
        uid = users.Add(new QuasaLia.WAModel.Users.User() { NickName = "u" + n, Email = "e" + n, HomepageAddress = "h" + n });
    }

    [Test]
    public void OpenShowsProjectLinksAndLogsUnknownProject()
    {
        // The project's category, city code and owner determine the link texts expected below. The
        // city name comes from the locations table.
        object pid = DbHelper.Scalar("INSERT INTO projects VALUES (NULL, @p0, @p1, '310100', 7, '设计'); SELECT last_insert_rowid()", "p" + n, uid);
        string html = client.GetStringAsync(Url + pid).Result;
        StringAssert.Contains("注册|登陆 - 示例站", html);
        foreach (string link in new[] { "Project/ProjectDetail.aspx?ProjectID=" + pid + "&amp;MainTab=Discover\">p" + n,
            "Discover/SCategory.aspx?CategoryID=7&amp;MainTab=Discover\">设计", "Discover/SCategory.aspx?CityCode=310100&amp;MainTab=Discover\">上海",
            "MyAngels/Index.aspx?adr=h" + n + "&amp;MainTab=AccountSettings\">u" + n })
            StringAssert.Contains("href=\"../" + link + "</a>", html);

        // The log size is read first so the check works whether or not the file existed. Growth
        // means project 0 caused a logged error.
        long before = File.Exists(Log) ? new FileInfo(Log).Length : 0;
        client.GetStringAsync(Url + "0").Wait();
        Assert.Greater(new FileInfo(Log).Length, before);
    }

    [TestCase(" ", "v", "a", "用户名不能为空")]
    [TestCase("u#", "v", "a", "用户名已存在，请选择其他的用户名")]
    [TestCase("v#", "e", "a", "该邮箱已被注册，请填写其他邮箱信息")]
    [TestCase("v#", "v", "b", "两次密码输入不一致")]
    [TestCase("v#", "v", "a", "验证码错误")]
    public void RegisterShowsRefusal(string name, string email, string confirm, string message)
    {
        string page = client.GetStringAsync(Url + "1").Result;
        // '#' becomes the run suffix. 'u#' and 'e' repeat the SetUp user's nickname and email,
        // while 'v' values are new.
        var form = new Dictionary<string, string> { { "txtDisName", name.Replace("#", n) }, { "txtEmail", email + n }, { "txtPwd", "a" },
            { "txtConfirmPwd", confirm }, { "txtValidCode", "x" }, { "btnRegist", "注册" } };
        // WebForms postbacks need these hidden values from the page that was just fetched, so they
        // are copied into the form.
        foreach (string field in new[] { "__VIEWSTATE", "__EVENTVALIDATION" })
            form[field] = Regex.Match(page, field + "\" value=\"([^\"]*)").Groups[1].Value;
        string answer = client.PostAsync(Url + "1", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        StringAssert.Contains("lblRegMsg\">" + message + "<", answer);
    }
}
