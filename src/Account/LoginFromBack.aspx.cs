/*
 * Serves a page where a visitor arriving to back a project sees that project's summary and can
 * register a new account. On the first load, a numeric ProjectID from the request is stored in
 * ViewState, and four hyperlinks are filled from the project, its owner and its city lookups. The
 * register button checks the form fields one at a time and stops at the first failure, showing its
 * message in lblRegMsg. When every check passes, it inserts the user with a hashed password and
 * signs them in through the session. It then redirects to the backing page, carrying the ProjectID
 * saved from the first load.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using QuasaLia.WACommon.Security;
using QuasaLia.WADAL.Users;
using QuasaLia.WAModel.Projects;
using QuasaLia.WAModel.Users;
using QuasaLia.WADAL.Projects;
using QuasaLia.WADAL.Common;

public partial class Account_LoginFromBack : System.Web.UI.Page
{
    /// <summary>
    /// Used only by the register handler for the nickname and email checks and the insert; the
    /// owner lookup in Page_Load uses the separate userDAL instance.
    /// </summary>
    private readonly QuasaLia.WADAL.Users.User _dalUser = new QuasaLia.WADAL.Users.User();
    /// <summary>
    /// Hashes the password before it is stored on the new user.
    /// </summary>
    private readonly MD5Encryptor _encryptor = new MD5Encryptor();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            this.Title = "注册|登陆 - 示例站";

            if (Request.UrlReferrer != null)
            {
                // Keeps the referrer in a hidden field so it survives postbacks; nothing in this
                // class reads it back.
                this.hidUrl.Value = Request.UrlReferrer.ToString();
            }
            if (Request["ProjectID"] != null)
            {
                try
                {
                    int iProjectID = 0;

                    // A non-numeric ProjectID is skipped without a message, so ProjectID stays 0
                    // and the links stay empty.
                    if (int.TryParse(Request["ProjectID"], out iProjectID))
                    {
                        this.ProjectID = iProjectID;
                        // If any lookup here throws, the catch below logs it and the page still
                        // renders, with only the links set before the failure.
                        QuasaLia.WAModel.Projects.Project p = projectDAL.GetModel(iProjectID);
                        QuasaLia.WAModel.Users.User user = userDAL.GetModel(p.UserID);

                        this.hylProjectAddr.Text = locDAL.GetLocationByCityID(p.CityCode);
                        this.hylProjectAddr.NavigateUrl = "../Discover/SCategory.aspx?CityCode=" + p.CityCode + "&MainTab=Discover";

                        this.hylProjectCategory.Text = p.CategoryDesc;
                        this.hylProjectCategory.NavigateUrl = "../Discover/SCategory.aspx?CategoryID=" + p.CategoryID + "&MainTab=Discover";

                        this.hylProjectOwner.Text = user.NickName;
                        this.hylProjectOwner.NavigateUrl = "../MyAngels/Index.aspx?adr=" + user.HomepageAddress + "&MainTab=AccountSettings";

                        this.hylProjectName.Text = p.ProjectName;
                        this.hylProjectName.NavigateUrl = "../Project/ProjectDetail.aspx?ProjectID=" + p.ProjectID + "&MainTab=Discover";

                    }
                }
                catch (Exception ex)
                {
                    QuasaLia.WACommon.Log.Logger.WriteErrorLog(ex);
                }
            }


        }
    }
    /// <summary>
    /// Kept in ViewState so the value set on first load is still there on the register postback;
    /// the getter returns 0 when it was never set.
    /// </summary>
    public int ProjectID
    {
        get
        {
            if (this.ViewState["ProjectID"] != null)
                return int.Parse(this.ViewState["ProjectID"].ToString());
            else
                return 0;
        }
        set { this.ViewState["ProjectID"] = value; }
    }
    private QuasaLia.WADAL.Projects.Project projectDAL = new QuasaLia.WADAL.Projects.Project();
    private QuasaLia.WADAL.Common.Location locDAL= new Location();
    private QuasaLia.WADAL.Users.User userDAL = new QuasaLia.WADAL.Users.User();

    protected void btnRegist_Click(object sender, EventArgs e)
    {
        if (string.IsNullOrWhiteSpace(txtDisName.Text))
        {
            lblRegMsg.Text = "用户名不能为空";
            lblRegMsg.Visible = true;
            return;
        }

        // The nickname is trimmed before the existence check, so surrounding spaces don't make a
        // second user with the same nickname.
        string nickname = txtDisName.Text.Trim();
        bool bNickExist=_dalUser.NickNameExist(nickname);
        if (bNickExist)
        {
            lblRegMsg.Text = "用户名已存在，请选择其他的用户名";
            lblRegMsg.Visible = true;
            return;
        }

        if (string.IsNullOrWhiteSpace(txtEmail.Text))
        {
            lblRegMsg.Text = "邮箱不能为空";
            lblRegMsg.Visible = true;
            return;
        }

        string email = txtEmail.Text.Trim();
        bool bEmailExist = _dalUser.EmailExist(email);
        if (bEmailExist)
        {
            lblRegMsg.Text = "该邮箱已被注册，请填写其他邮箱信息";
            lblRegMsg.Visible = true;
            return;
        }

        if (string.IsNullOrWhiteSpace(txtPwd.Text) || string.IsNullOrWhiteSpace(txtConfirmPwd.Text))
        {
            lblRegMsg.Text = "密码和确认密码不能为空";
            lblRegMsg.Visible = true;
            return;
        }
        string pwd = txtPwd.Text.Trim();
        string confirmPwd = txtConfirmPwd.Text.Trim();

        if (pwd != confirmPwd)
        {
            lblRegMsg.Text = "两次密码输入不一致";
            lblRegMsg.Visible = true;
            return;
        }

        // Unlike the other checks, an empty captcha returns without setting any message.
        if (string.IsNullOrEmpty(txtValidCode.Text))
        {
            return;
        }

        string validCode = txtValidCode.Text.Trim();
        // The comparison ignores case, and a missing session code counts as a mismatch.
        if (Session["validcode"] == null || Session["validcode"].ToString().ToLower() != validCode.ToLower())
        {
            lblRegMsg.Text = "验证码错误";
            lblRegMsg.Visible = true;
            return;
        }

        QuasaLia.WAModel.Users.User newUser = new QuasaLia.WAModel.Users.User() { NickName=nickname,Email=email,ContactEmail=email
            ,Password=_encryptor.MD5HashFromString(pwd),RegisterTime=DateTime.Now
            ,HomepageAddress=System.DateTime.Now.ToString("yyyyMMddHHmmssfff")
            ,CommentStataus=true,MessageStatus=true
        };
        try
        {
            // Add returns the new id, which must be set before the session user below is built
            // from it.
            newUser.UserID = _dalUser.Add(newUser);
            // Signs the user in at once by storing a SysUser under the session key.
            HttpContext.Current.Session["User_Session_key"] = new WACommon.Web.SysUser()
            {
                UserId=newUser.UserID,UserName=newUser.NickName,
                DisplayName=newUser.NickName,IsAuthenticated=true,
                HomepageAddress=newUser.HomepageAddress
            };

            // Passing false stops Redirect from aborting the thread inside this try; otherwise the
            // catch would run and show the error message on a successful registration.
            Response.Redirect("../Project/BackProject.aspx?ProjectID=" + this.ProjectID, false);
        }
        catch
        {
            // Any failure in the insert or the session setup shows this one message, and unlike
            // Page_Load the exception is not logged.
            lblRegMsg.Text = "服务器错误，注册失败。";
            lblRegMsg.Visible = true;
        }

    }
}
