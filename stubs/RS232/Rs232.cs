// Stand-in for the RS232 serial library that the PrintModule providers call; it is not that
// library. It holds only the members the providers use. COM port N is the device file that the
// environment variable RS232_COM<N> names, else /dev/ttyS<N-1>. The device is opened as a
// FileStream (Mono's SerialPort cannot open a pseudo-terminal) and a background thread reads it
// into a queue. Baud rate, data bits, parity and stop bits are left to the device: a
// pseudo-terminal has none.
using System;
using System.Collections;
using System.IO;
using System.Threading;

namespace RS232
{
	public class Rs232
	{
		public enum DataParity
		{
			dpNone=0
		}

		public enum DataStopBit
		{
			sbOneStopBit=1
		}

		//сколько ждать следующего байта, мс
		const int Timeout=500;
		public byte[] InputStream;

		FileStream m_Reader;
		FileStream m_Writer;
		Thread m_Thread;
		Queue m_Received=new Queue();

		public void Open(int Port, int BaudRate, int DataBit, DataParity Parity, DataStopBit StopBit, int BufferSize)
		{
			string sPath=Environment.GetEnvironmentVariable("RS232_COM"+Port);
			if(sPath==null||sPath=="")
				sPath="/dev/ttyS"+(Port-1);
			m_Writer=new FileStream(sPath,FileMode.Open,FileAccess.Write,FileShare.ReadWrite,1);
			m_Reader=new FileStream(sPath,FileMode.Open,FileAccess.Read,FileShare.ReadWrite,BufferSize);
			m_Thread=new Thread(new ThreadStart(ReadLoop));
			m_Thread.IsBackground=true;
			m_Thread.Start();
		}

		void ReadLoop()
		{
			byte[] buf=new byte[256];
			try
			{
				int n;
				while((n=m_Reader.Read(buf,0,buf.Length))>0)
				{
					lock(m_Received)
					{
						for(int i=0;i<n;i++)
							m_Received.Enqueue(buf[i]);
						Monitor.PulseAll(m_Received);
					}
				}
			}
			catch{}
		}

		public void Write(byte[] bytes)
		{
			m_Writer.Write(bytes,0,bytes.Length);
			m_Writer.Flush();
		}

		/// <summary>
		/// Fills InputStream with exactly count bytes; throws when the line stays silent for Timeout ms.
		/// </summary>
		public void Read(int count)
		{
			byte[] bytes=new byte[count];
			lock(m_Received)
			{
				for(int i=0;i<count;i++)
				{
					while(m_Received.Count==0)
						if(!Monitor.Wait(m_Received,Timeout))
							throw new TimeoutException("Порт не ответил за "+Timeout+" мс");
					bytes[i]=(byte)m_Received.Dequeue();
				}
			}
			InputStream=bytes;
		}

		public void Close()
		{
			//поток чтения стоит в Read и не даёт закрыть устройство
			if(m_Thread!=null)
			{
				m_Thread.Abort();
				m_Thread.Join(500);
			}
			if(m_Reader!=null)m_Reader.Close();
			if(m_Writer!=null)m_Writer.Close();
		}
	}
}
