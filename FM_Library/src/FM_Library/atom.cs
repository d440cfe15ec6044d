/*
 * Keeps one TCP connection to a fixed IPv4 address and port and sends packets written as
 * space-separated hex text. The constructor starts a non-blocking connect; OnConnect then hands
 * the connected socket to SetupRecieveCallback, which starts an endless chain of 256-byte receives
 * in OnRecievedData. SendPaket first waits on the stored connect result and reconnects if the
 * socket is not connected, then parses the text into bytes and sends them asynchronously through
 * Send and SendCallback. The current socket in m_sock is shared by all these paths and is the lock
 * object for sending and closing.
 */
namespace FM_Library
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;

    public class atom
    {
        private byte[] pwd = new byte[8];
        private Socket m_sock = null;
        /// <summary>
        /// Result of the latest BeginConnect, kept so SendPaket can block until that connect
        /// attempt has finished.
        /// </summary>
        private IAsyncResult connecting = null;
        private string servIP;
        private int serverPort;

        public atom(string serverIP, int port)
        {
            try
            {
                this.servIP = serverIP;
                this.serverPort = port;
                if ((this.m_sock != null) && this.m_sock.Connected)
                {
                    this.m_sock.Shutdown(SocketShutdown.Both);
                    Thread.Sleep(10);
                    this.m_sock.Close();
                }
                // Any failure here, such as an address text IPAddress.Parse rejects, is swallowed,
                // leaving m_sock or connecting unset for SendPaket to deal with.
                this.m_sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IPEndPoint remoteEP = new IPEndPoint(IPAddress.Parse(serverIP), port);
                this.m_sock.Blocking = false;
                AsyncCallback callback = new AsyncCallback(this.OnConnect);
                // The socket itself is passed as the async state so OnConnect can check it after
                // completion.
                this.connecting = this.m_sock.BeginConnect(remoteEP, callback, this.m_sock);
            }
            catch
            {
            }
        }

        public void Close()
        {
            Socket m_sock = this.m_sock;
            // Locks the socket object so a close cannot run while SendPaket is sending on that
            // same socket.
            lock (m_sock)
            {
                if ((this.m_sock != null) && this.m_sock.Connected)
                {
                    this.m_sock.Shutdown(SocketShutdown.Both);
                    Thread.Sleep(10);
                    this.m_sock.Close();
                }
            }
        }

        private string FillPaket()
        {
            string prefix = "1D ";
            DateTime now = DateTime.Now;
            now = now.ToUniversalTime();
            string timeText = now.ToString("d M yy H m s");
            return (prefix + timeText + " 0 0 28 67 0 1 21 12 11 23 A 0 1 6 5 6 0 6 0 6 0 0 0 4 24 12 13 10");
        }

        /// <summary>
        /// Runs on a pool thread when a connect completes; a failed connect leaves the socket
        /// unconnected and starts no receive, so the next SendPaket reconnects.
        /// </summary>
        public void OnConnect(IAsyncResult ar)
        {
            try
            {
                Socket asyncState = (Socket) ar.AsyncState;
                if (asyncState.Connected)
                {
                    this.SetupRecieveCallback(asyncState);
                }
            }
            catch
            {
            }
        }

        private void OnRecievedData(IAsyncResult ar)
        {
            StateObject asyncState = (StateObject) ar.AsyncState;
            Socket workSocket = asyncState.workSocket;
            try
            {
                // A read of zero bytes means the peer closed the connection, so the else branch
                // shuts down and closes the socket.
                int bytesRead = workSocket.EndReceive(ar);
                if (bytesRead > 0)
                {
                    int byteCount = bytesRead;
                    int offset = 0;
                    int consumed = 0;
                    while (offset < (byteCount - 1))
                    {
                        consumed += 11;
                        offset += 11;
                    }
                    // Re-arms the receive into the same 256-byte buffer, so reading continues for
                    // as long as the connection delivers data.
                    workSocket.BeginReceive(asyncState.buffer, 0, 0x100, SocketFlags.None, new AsyncCallback(this.OnRecievedData), asyncState);
                }
                else
                {
                    try
                    {
                        workSocket.Shutdown(SocketShutdown.Both);
                        workSocket.Close();
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        private void Send(byte[] data)
        {
            // Returns at once; completion and any send error are handled in SendCallback.
            this.m_sock.BeginSend(data, 0, data.Length, SocketFlags.None, new AsyncCallback(this.SendCallback), this.m_sock);
        }

        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                Socket asyncState = (Socket) ar.AsyncState;
                // EndSend completes the asynchronous send; a failure there is only written to the
                // console.
                int bytesSent = asyncState.EndSend(ar);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.ToString());
            }
        }

        /// <summary>
        /// A connect still in progress is waited for; if there is then no connected socket, a new
        /// connect is started and waited for, so sending happens only after it completes.
        /// </summary>
        public void SendPaket(string data)
        {
            if (this.connecting != null) this.connecting.AsyncWaitHandle.WaitOne();
            // This runs after any pending connect has finished, so an unconnected socket here
            // means that attempt failed and a new one is started and waited for.
            if ((this.m_sock == null) || ((this.m_sock != null) && !this.m_sock.Connected))
            {
                this.m_sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IPEndPoint remoteEP = new IPEndPoint(IPAddress.Parse(this.servIP), this.serverPort);
                this.m_sock.Blocking = false;
                AsyncCallback callback = new AsyncCallback(this.OnConnect);
                this.connecting = this.m_sock.BeginConnect(remoteEP, callback, this.m_sock);
                this.connecting.AsyncWaitHandle.WaitOne();
            }
            Socket m_sock = this.m_sock;
            lock (m_sock)
            {
                data = data.Trim();
                // Each token must be a hex byte from 00 to FF: "1D 0A" becomes the bytes 0x1D,
                // 0x0A. A token that does not parse throws to the caller, because the conversion
                // is outside the try.
                string[] strArray = data.Split(new char[] { ' ' });
                byte[] buffer = new byte[strArray.Length];
                for (int i = 0; i < strArray.Length; i++)
                {
                    buffer[i] = Convert.ToByte(strArray[i], 0x10);
                }
                try
                {
                    this.Send(buffer);
                }
                catch
                {
                }
            }
        }

        public void SetupRecieveCallback(Socket sock)
        {
            try
            {
                StateObject state = new StateObject();
                state.workSocket = sock;
                // Makes the connected socket the current one, which SendPaket and Close use.
                this.m_sock = sock;
                sock.BeginReceive(state.buffer, 0, 0x100, SocketFlags.None, new AsyncCallback(this.OnRecievedData), state);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Holds the state of one receive: the socket read from and the buffer filled, passed
        /// through BeginReceive to OnRecievedData.
        /// </summary>
        public class StateObject
        {
            public const int BufferSize = 0x100;
            public byte[] buffer = new byte[0x100];
            public Socket workSocket = null;
        }
    }
}
