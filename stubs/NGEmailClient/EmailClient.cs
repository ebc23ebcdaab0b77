using System;
using System.Collections;

namespace NGEmailClient
{
    public class EmailClient
    {
        public void SendEmail(ArrayList recipients, string subject, ArrayList attachments, string body)
        {
            throw new NotImplementedException();
        }
    }
}
