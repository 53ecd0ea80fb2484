// Stand-in for the conversations of the Lync client SDK (see LyncClient.cs).
using System;
using System.Collections.Generic;

namespace Microsoft.Lync.Model.Conversation
{
    public enum ModalityTypes { InstantMessage }

    public class Modality
    {
        /// <summary>
        /// Returns null and never calls modalityCallback in this stub, whereas the Lync SDK starts
        /// connecting the modality and returns an IAsyncResult.
        /// </summary>
        public IAsyncResult BeginConnect(AsyncCallback modalityCallback, object state)
        {
            return null;
        }
    }

    public class Participant
    {
    }

    public class ParticipantCollectionChangedEventArgs : EventArgs
    {
    }

    public class ConversationManagerEventArgs : EventArgs
    {
        public Conversation Conversation { get; internal set; }
    }

    public class Conversation
    {
        public event EventHandler<ParticipantCollectionChangedEventArgs> ParticipantAdded;

        public Dictionary<ModalityTypes, Modality> Modalities { get; } = new Dictionary<ModalityTypes, Modality> { { ModalityTypes.InstantMessage, new Modality() } };

        public Participant AddParticipant(Contact contact)
        {
            Participant participant = new Participant();
            if (ParticipantAdded != null)
                ParticipantAdded(this, new ParticipantCollectionChangedEventArgs());
            return participant;
        }
    }

    public class ConversationManager
    {
        public event EventHandler<ConversationManagerEventArgs> ConversationAdded;

        public Conversation AddConversation()
        {
            Conversation conversation = new Conversation();
            if (ConversationAdded != null)
                ConversationAdded(this, new ConversationManagerEventArgs { Conversation = conversation });
            return conversation;
        }
    }
}
