/*
 * Keeps a serializable list of connected terminals, each with a long id and a connect time, plus a
 * serializable record of a command sent for an object together with an alarm id and send time.
 * Adding a terminal first removes any entry with the same id and then appends the new one.
 */
using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Windows.Forms;
using System.IO.Ports;
using MySql.Data;
using System.Security.Cryptography;

namespace FM_Library
{
	[Serializable]
	public class ConnectedTerminalsInfoClass
	{
		public System.Collections.Generic.List<TerminalInfoClass> Terminals = new System.Collections.Generic.List<TerminalInfoClass>();

		[Serializable]
		public class TerminalInfoClass
		{
			public long Uid;
			public DateTime ConnectTime;
		}
		
		
		
		public ConnectedTerminalsInfoClass()
		{
			
		}
		
		public void addTerminal(long TermUid, DateTime time)
		{
			TerminalInfoClass info = new TerminalInfoClass();
			info.Uid = TermUid;
			info.ConnectTime = time;
			// Removing first keeps one entry per id, so a reconnect moves that terminal to the end
			// of the list with its new time.
			removeTerminal(TermUid);
			Terminals.Add(info);
		}
		
		public void removeTerminal(long TermUid)
		{
			// Stops at the first match; an unknown id leaves the list unchanged.
			for (int i=0;i<Terminals.Count ;i++)
			{
				if (Terminals[i].Uid == TermUid)
				{
					Terminals.Remove(Terminals[i]);
					return;
				}
					
			}
		}
		
		
		public int Count
		{
			get
			{
				return Terminals.Count;
			}
		}
		public void clear()
		{
			Terminals.Clear();
		}
        
        
	}
	
	
	
	[Serializable]
	public class SendCommandInfoClass
	{
		public fmCommand Command;
        public fmObject obj;
        public DateTime sendTime = DateTime.Now;
		public long alarmID;
        
        public SendCommandInfoClass(fmObject Obj, fmCommand Cmd, long AlarmID)
        {
           Command = Cmd;
           obj = Obj;
           // The send time is the moment the record is constructed.
           sendTime = DateTime.Now;
			alarmID = AlarmID;
        }
        
	}
}
