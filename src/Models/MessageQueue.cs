/*
 * A queued outgoing request with its kind, serialized payload and send state. It is built on MVVM
 * Light's ViewModelBase so bound views can refresh. Setting IsSending raises change notifications
 * for both IsSending and the derived Status text, and Title maps each message type to a display
 * label.
 */
using GalaSoft.MvvmLight;

namespace DriverApp.Models
{
    public enum MessageType { SubmitMessage, SubmitMessageRead, VehicleCheck, AccidentReport,RoadsideInspection, PhotoUpload }

    public class MessageQueue : ViewModelBase
    {
        public MessageType MessageType { get; set; }
        public string Request { get; set; }
        public bool IsSent { get; set; }

        bool mIsSending;
        /// <summary>
        /// Status is computed from IsSending, so it is announced here too; without that, bound
        /// labels keep the old text. The other properties raise no notifications.
        /// </summary>
        public bool IsSending { get => mIsSending; set { mIsSending = value;
                RaisePropertyChanged("IsSending");
                RaisePropertyChanged("Status");
            } }

        public string Status
        {
            get
            {
                if (IsSending)
                    return "Status: Uploading";
                return "Status: Queued";
            }
        }

        public string Title
        {
            get
            {
                // SubmitMessageRead has no case, so it falls to the default and gets an empty
                // title.
                switch(MessageType)
                {
                    case MessageType.AccidentReport:
                        return "Accident report form";
                    case MessageType.SubmitMessage:
                        return "Message";
                    case MessageType.VehicleCheck:
                        return "Vehicle check";
                    case MessageType.PhotoUpload:
                        return "Photo upload";
                    case MessageType.RoadsideInspection:
                        return "Roadside inspection report";
                    default:
                        return "";
                }
            }
        }

    }
}
