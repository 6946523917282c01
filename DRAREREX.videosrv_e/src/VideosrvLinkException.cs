/*
 * Exception for a failed server link that keeps the endpoint involved and appends it to its
 * message.
 */
using System;
using System.Net;


namespace DRAREREX.videosrv_e
{
    public class VideosrvLinkException : Exception
    {
        readonly IPEndPoint _endPoint;

        public VideosrvLinkException(IPEndPoint endPoint)
        {
            // Each constructor copies the address and port into a new endpoint; a null endpoint
            // throws NullReferenceException here.
            _endPoint = new IPEndPoint(endPoint.Address, endPoint.Port);
        }

        public VideosrvLinkException(string message, IPEndPoint endPoint)
            : base(message)
        {
            _endPoint = new IPEndPoint(endPoint.Address, endPoint.Port);
        }

        public VideosrvLinkException(string message, Exception inner, IPEndPoint endPoint)
            : base(message, inner)
        {
            _endPoint = new IPEndPoint(endPoint.Address, endPoint.Port);
        }

        /// <summary>
        /// Because this hides Message rather than overriding it, the endpoint suffix appears only
        /// when the exception is read through a VideosrvLinkException reference, in the form
        /// message (address:port).
        /// </summary>
        public new string Message
        {
            get 
            { 
                return string.Format("{0} ({1}:{2})", 
                                           base.Message, 
                                           _endPoint.Address, 
                                           _endPoint.Port);
            }
        }
    }
}
