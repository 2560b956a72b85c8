using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace PrintModule.Tests
{
	// Runs stubs/printer.py on a pseudo-terminal of its own, and the example program.
	public class StandInPrinter:IDisposable
	{
		public readonly string Path;
		readonly string m_Dir;
		readonly Process m_Process;

		public StandInPrinter(string make,bool paperOut)
		{
			m_Dir=NewDirectory();
			Path=System.IO.Path.Combine(m_Dir,"printer");
			m_Process=Start("python3",RepoFile("stubs/printer.py")+" "+Path+" "+make+(paperOut?" --paper-out":""),null);
			for(int i=0;i<100&&!File.Exists(Path);i++)
				Thread.Sleep(50);
		}

		// Ends the stand-in and gives the hex of all that it has received, one space between bytes.
		public string Received()
		{
			if(!m_Process.HasExited)
				m_Process.Kill();
			return m_Process.StandardOutput.ReadToEnd().Replace('\n',' ');
		}

		public void Dispose()
		{
			Received();
			Directory.Delete(m_Dir,true);
		}

		public static string NewDirectory()
		{
			string dir=System.IO.Path.Combine(System.IO.Path.GetTempPath(),System.IO.Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			return dir;
		}

		public static string RepoFile(string name)
		{
			string dir=AppDomain.CurrentDomain.BaseDirectory;
			while(!File.Exists(System.IO.Path.Combine(dir,name)))
				dir=System.IO.Path.GetDirectoryName(dir.TrimEnd('/'));
			return System.IO.Path.Combine(dir,name);
		}

		// Runs PrintDemo.exe from dir with COM5 at the given device and gives what it printed.
		public static string RunDemo(string dir,string device,string args)
		{
			Process p=Start("mono",System.IO.Path.Combine(dir,"PrintDemo.exe")+" "+args,device);
			string output=p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output;
		}

		static Process Start(string file,string args,string device)
		{
			ProcessStartInfo psi=new ProcessStartInfo(file,args);
			psi.UseShellExecute=false;
			psi.RedirectStandardOutput=true;
			psi.EnvironmentVariables["MONO_IOMAP"]="all";
			if(device!=null)
				psi.EnvironmentVariables["RS232_COM5"]=device;
			return Process.Start(psi);
		}
	}
}
