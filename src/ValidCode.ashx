<%@ WebHandler Language="C#" Class="ValidCode" %>
using System;
using System.Drawing;
using System.IO;
using System.Web;

public class ValidCode : IHttpHandler, System.Web.SessionState.IRequiresSessionState
{
    public bool IsReusable { get { return false; } }

    public void ProcessRequest(HttpContext context)
    {
        string code = new Random().Next(1000, 10000).ToString();
        context.Session["validcode"] = code;
        Bitmap bmp = new Bitmap(60, 24);
        Graphics g = Graphics.FromImage(bmp);
        g.DrawString(code, new Font("DejaVu Sans", 12), Brushes.Black, 6, 2);
        MemoryStream ms = new MemoryStream();
        bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
        context.Response.ContentType = "image/png";
        context.Response.BinaryWrite(ms.ToArray());
    }
}
