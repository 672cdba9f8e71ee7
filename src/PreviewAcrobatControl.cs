/*
 * Hosts an ActiveX control by its class id and loads files into it through late-bound calls to its
 * LoadFile method. If that call fails, for example before the control exists, the name is kept and
 * loaded again once the control is created. Unload loads an empty path and ignores any failure.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace ECMCommander.UI.Preview
{
	public class PreviewAcrobatControl : AxHost, IPreviewControl
	{
		string m_fileName = string.Empty;
		string m_postLoadFile = string.Empty;

		public PreviewAcrobatControl()
			: base("{CA8A9780-280D-11CF-A24D-444553540000}")
		{
		}

		public string FileName
		{
			get
			{
				return m_fileName;
			}
			set
			{
				try
				{
					object ocx = base.GetOcx();
					ocx.GetType().InvokeMember("LoadFile",
						BindingFlags.InvokeMethod | BindingFlags.OptionalParamBinding,
						null, ocx, new object[] { value });
					m_fileName = value;
				}
				catch (Exception)
				{
					// m_fileName keeps its previous value until OnCreateControl retries the load
					// successfully.
					m_postLoadFile = value;
				}
			}
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			if (!string.IsNullOrEmpty(m_postLoadFile))
				this.FileName = m_postLoadFile;
		}

		public void Unload()
		{
			try
			{
				object ocx = base.GetOcx();
				ocx.GetType().InvokeMember("LoadFile",
					BindingFlags.InvokeMethod | BindingFlags.OptionalParamBinding,
					null, ocx, new object[] { "" });
				m_fileName = null;
			}
			catch (Exception)
			{
				// Ist uns egal, wennst gerade nicht geht
			}
		}
	}

}
