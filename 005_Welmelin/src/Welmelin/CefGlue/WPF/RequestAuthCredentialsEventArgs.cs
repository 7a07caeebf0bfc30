/*
 * Passes an authentication challenge's host, proxy flag and realm to subscribers, which fill in
 * Username and Password and set IsSuccessful; the challenge fields are fixed at construction.
 */
using System;

namespace Welmelin.CefGlue.WPF
{
    public class RequestAuthCredentialsEventArgs : EventArgs
    {
        public string Password { get; set; }
        public string Username { get; set; }
        public bool IsSuccessful { get; set; }

        public string Host { get; private set; }
        public bool IsProxy { get; private set; }
        public string Realm { get; private set; }

        public RequestAuthCredentialsEventArgs(string host, bool isProxy, string realm)
        {
            Host = host;
            IsProxy = isProxy;
            Realm = realm;
        }
    }
}
