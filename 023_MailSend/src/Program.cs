/*
 * Turns on visual styles and GDI+-based default text rendering for Windows Forms, then returns.
 */
using System;
using System.Windows.Forms;

namespace MailSend
{
	static class Program
	{
		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

		}
	}
}
