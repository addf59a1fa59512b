// Stand-in for IOSSocialManager of Stan's Assets iOS Native (share sheets and the mail composer).
// No mail is sent; each one is recorded.
using System.Collections.Generic;

public class IOSSocialManager : SA_Singleton<IOSSocialManager>
{
    public class Mail
    {
        public Mail(string subject, string body, string recipients)
        {
            Subject = subject;
            Body = body;
            Recipients = recipients;
        }

        public string Subject { get; private set; }

        public string Body { get; private set; }

        public string Recipients { get; private set; }
    }

    // Every mail the game composed, oldest first.
    public static readonly List<Mail> SentMails = new List<Mail>();

    public void SendMail(string subject, string body, string recipients)
    {
        SentMails.Add(new Mail(subject, body, recipients));
    }
}
