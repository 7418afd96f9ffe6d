/*
 * Event data carrying a notification's Title and Message text to handlers.
 */
using System;

namespace Community
{
    public class NotificationEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
