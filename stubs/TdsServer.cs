// Stand-in for SQL Server: a TDS server on 127.0.0.1:1433 that runs on SQLite what Mono's SqlClient sends for this site,
// every column as NVARCHAR. Usage: mono TdsServer.exe DATABASE SCHEMA (a missing database is made from the schema).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

/// <summary>
/// Listens on loopback port 1433 and runs each connection on its own thread, against one SQLite
/// database under a single lock.
/// </summary>
class TdsServer {
	static SqliteConnection db;

	static void Main(string[] args)
	{
		bool fresh = !File.Exists(args[0]);
		db = new SqliteConnection("Data Source=" + args[0]);
		db.Open();
		if(fresh)
			new SqliteCommand(File.ReadAllText(args[1]), db).ExecuteNonQuery();
		TcpListener listener = new TcpListener(IPAddress.Loopback, 1433);
		listener.Start();
		while(true)
		{
			Stream client = listener.AcceptTcpClient().GetStream();
			new Thread(() => { try { Serve(client); } catch(IOException) { } }).Start();
		}
	}

	static void Serve(Stream s)
	{
		byte[] h = new byte[8];
		while(Read(s, h))
		{
			MemoryStream message = new MemoryStream();
			int type = h[0];
			while(true)
			{
				byte[] b = new byte[(h[2] << 8 | h[3]) - 8];
				Read(s, b);
				message.Write(b, 0, b.Length);
				if((h[1] & 1) == 1 || !Read(s, h))
					break;
			}
			byte[] m = message.ToArray();
			BinaryWriter o = new BinaryWriter(new MemoryStream());
			// Messages of types 0x12 and 0x10 get a fixed reply whatever they contain, where SQL
			// Server answers from their content.
			if(type == 0x12)
				o.Write(new byte[] {0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 15, 0, 0, 0, 0, 0, 2});
			else if(type == 0x10)
			{
				o.Write(new byte[] {0xE3, 8, 0, 7, 5, 9, 4, 0xD0, 0, 0x34, 0, 0xAD, 10, 0, 1, 0x74, 0, 0, 4, 0, 15, 0, 0, 0});
				Done(o, 0xFD, 0, 0);
			}
			else if(type == 1)
				Run(o, new SqliteCommand(Encoding.Unicode.GetString(m, BitConverter.ToInt32(m, 0), m.Length - BitConverter.ToInt32(m, 0)), db), 0xFD);
			else if(type == 3)
			{
				// sp_executesql: the statement, its declaration, then the values, bound by name.
				SqliteCommand command = new SqliteCommand(db);
				for(int p = BitConverter.ToInt32(m, 0) + 6, i = 0; p < m.Length; i++)
				{
					string name = Encoding.Unicode.GetString(m, p + 1, m[p] * 2);
					p += m[p] * 2 + 10;
					int length = BitConverter.ToUInt16(m, p);
					string value = length == 0xFFFF ? null : Encoding.Unicode.GetString(m, p + 2, length);
					p += 2 + (length == 0xFFFF ? 0 : length);
					if(i == 0)
						command.CommandText = value;
					else if(i > 1)
						command.Parameters.AddWithValue(name, value);
				}
				Run(o, command, 0xFE);
			}
			byte[] reply = ((MemoryStream)o.BaseStream).ToArray();
			for(int i = 0; i == 0 || i < reply.Length; i += 4088)
			{
				int n = Math.Min(4088, reply.Length - i);
				s.Write(new byte[] {4, (byte)(i + n == reply.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, 1, 0}, 0, 8);
				s.Write(reply, i, n);
			}
		}
	}

	static bool Read(Stream s, byte[] b)
	{
		for(int n = 0, r; n < b.Length; n += r)
			if((r = s.Read(b, n, b.Length - n)) <= 0)
				return false;
		return true;
	}

	static void Run(BinaryWriter o, SqliteCommand command, byte done)
	{
		lock(db)
		{
			try
			{
				using(SqliteDataReader r = command.ExecuteReader())
				{
					long rows = r.RecordsAffected;
					if(r.FieldCount > 0)
					{
						o.Write((byte)0x81);
						o.Write((short)r.FieldCount);
						for(int i = 0; i < r.FieldCount; i++)
						{
							o.Write(new byte[] {0, 0, 0, 0, 1, 0, 0xE7, 0x40, 0x1F, 9, 4, 0xD0, 0, 0x34});
							o.Write((byte)r.GetName(i).Length);
							o.Write(Encoding.Unicode.GetBytes(r.GetName(i)));
						}
						for(rows = 0; r.Read(); rows++)
						{
							o.Write((byte)0xD1);
							for(int i = 0; i < r.FieldCount; i++)
							{
								byte[] value = Encoding.Unicode.GetBytes(Convert.ToString(r.GetValue(i)));
								o.Write((ushort)(r.IsDBNull(i) ? 0xFFFF : value.Length));
								o.Write(value);
							}
						}
					}
					Done(o, done, 0x10, rows);
				}
			}
			catch(SqliteException e)
			{
				byte[] text = Encoding.Unicode.GetBytes(e.Message);
				o.Write((byte)0xAA);
				o.Write((short)(text.Length + 14));
				// Every SQLite error goes out under this same fixed number, whereas SQL Server
				// sends the number of the actual error.
				o.Write(50000);
				o.Write(new byte[] {1, 16});
				o.Write((short)e.Message.Length);
				o.Write(text);
				o.Write(new byte[] {0, 0, 1, 0, 0, 0});
				Done(o, done, 2, 0);
			}
		}
	}

	static void Done(BinaryWriter o, byte token, short status, long rows)
	{
		o.Write(token);
		o.Write(status);
		o.Write((short)0);
		o.Write(rows);
	}
}
