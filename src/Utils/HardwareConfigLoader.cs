/*
 * Reads printer settings from hardware.config in the application folder, returning an empty result
 * instead of throwing when the file or its nodes are missing or unreadable.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Xml;

namespace PrintModule.Utils
{
	public class HardwareConfigLoader
	{
		private HardwareConfigLoader()
		{
		}

        public static string LoadPrinterCmdProviderType()
        {

                try
                {
                XmlDocument doc=new XmlDocument();
                // A null resolver keeps the loader from fetching external resources referenced by
                // the file.
                doc.XmlResolver=null;
                doc.Load(Application.StartupPath+"\\hardware.config");

                XmlElement root=doc.DocumentElement;
                XmlElement element=(XmlElement)root.SelectSingleNode("printer/PrinterCmdProviderType");
                // A missing node leaves element null; the resulting exception is swallowed and an
                // empty string returned.
                return element.InnerText.Trim();
                }
                catch{}
            return "";
        }

        public static NameValueCollection LoadProviderSettings()
		{
            NameValueCollection nv = new NameValueCollection();
            try
            {
                XmlDocument doc=new XmlDocument();
                doc.XmlResolver=null;
                doc.Load(Application.StartupPath+"\\hardware.config");

                XmlElement root=doc.DocumentElement;
                XmlNodeList list=root.SelectNodes("printer/ProviderSettings/add");
                for(int i=0;i<list.Count;i++)
                {
                    XmlElement el = (XmlElement)list[i];
                    // Missing attributes read as empty strings, and a repeated key keeps both
                    // values under that key; an error partway returns the entries added so far.
                    nv.Add(el.GetAttribute("key"),el.GetAttribute("value"));
                }
            }
            catch{}
            return nv;
		}

	}
}
