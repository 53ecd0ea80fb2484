// Stand-in for the Lync client SDK (Microsoft.Lync.Model), the API of the Lync host program: only
// the members that the add-in calls. It is a plain stand-in that lets the add-in's code run: there
// is no Lync here, so the client is signed in as LYNC_SIP when that is set, else signed out.
using System;
using Microsoft.Lync.Model.Conversation;

namespace Microsoft.Lync.Model
{
    public enum ClientState { SignedOut, SignedIn, SigningOut }

    public class ClientStateChangedEventArgs : EventArgs
    {
        public ClientState NewState { get; internal set; }
    }

    public class Contact
    {
        public string Uri { get; internal set; }
    }

    public class Self
    {
        public Contact Contact { get; internal set; }
    }

    public class ContactManager
    {
        public Contact GetContactByUri(string contactUri)
        {
            return new Contact { Uri = contactUri.StartsWith("sip:") ? contactUri : "sip:" + contactUri };
        }
    }

    public class LyncClient
    {
        private static LyncClient client;

        public static LyncClient GetClient()
        {
            if (client == null)
            {
                string sip = Environment.GetEnvironmentVariable("LYNC_SIP");
                client = new LyncClient
                {
                    State = string.IsNullOrEmpty(sip) ? ClientState.SignedOut : ClientState.SignedIn,
                    Self = new Self { Contact = new Contact { Uri = "sip:" + sip } }
                };
            }
            return client;
        }

        public event EventHandler<ClientStateChangedEventArgs> StateChanged;

        public ClientState State { get; private set; }

        public Self Self { get; private set; }

        public ConversationManager ConversationManager { get; } = new ConversationManager();

        public ContactManager ContactManager { get; } = new ContactManager();
    }
}
