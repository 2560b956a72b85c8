using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace Interfaces
{
	public class Utils
	{
		private Utils()
		{
		}

		/// <summary>
		/// Splits the text at line breaks (CRLF or LF), gives each &lt;...&gt; tag an item of its own
		/// and cuts the rest into pieces of at most width characters; an empty line stays an empty
		/// item.
		/// </summary>
		public static string[] GetStringsByPattern(string pattern,int width)
		{
			ArrayList lines=new ArrayList();
			foreach(string line in pattern.Replace("\r\n","\n").Split('\n'))
			{
				if(line=="")
					lines.Add(line);
				foreach(string piece in Regex.Split(line,"(<[^<>]*>)"))
				{
					if(piece.StartsWith("<")&&piece.EndsWith(">"))
						lines.Add(piece);
					else
						for(int i=0;i<piece.Length;i+=width)
							lines.Add(piece.Substring(i,Math.Min(width,piece.Length-i)));
				}
			}
			return (string[])lines.ToArray(typeof(string));
		}
	}
}
