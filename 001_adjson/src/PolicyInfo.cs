namespace adjson
{
	/// <summary>
	/// サーバから受信したポリシー。JSON のフィールド名をそのまま使う。
	/// </summary>
	public class PolicyInfo
	{
		public string s0103;
		public int s0104;
		public string s0106;
		public string s0107;
		public int s0108;
		public int s0109;
		public int s0110;
		public string s0113;
		public string[] s0115;
		public string[] s0117;
		public int s0118;
		public int s0119;
		public int s0120;
		public int s0121;
		public int s0122;
		public int s0123;
		public string s0125;
		public string s0126;
		public string s0127;
		public int s0130;
		public int s0136;
		public int s0137;
		public int s0145;
		public int s0146;
		public int s0147;
		public string[] s0148;
		public int s0149;
		public int s0150;
		public int s0152;
		public string[] s0154;
		public int s0157;
		public string[] s0159;
		public string s0165;
		public int s0166;
		public string[] s0167;
		public int s0168;
		public byte s0176;
		public int s0177;
		public byte s0178;
		public DestinationInfo s03 = new DestinationInfo();

		public int c0110;
		public string c0111;
		public int c0123;
		public string c0125;
		public string c0126;
		public string[] c0134;
		public MonitorInfo[] c0140;
		public string c0202;
		public string c0203;
		public string c0204;
		public string c0205;
		public string c0206;
		public string c0207;
		public int c0208;
		public int c0209;
		public int c0210;
		public int c0211;

		public int u0100;
		public int u0101;
		public int u0102;
		public int u0103;
		public WhiteListInfo[] u0104;

		public int t0133;

		/// <summary>
		/// 日報・週報・月報の送信先
		/// </summary>
		public class DestinationInfo
		{
			public string[] day_to;
			public string[] day_cc;
			public string[] day_bcc;
			public string[] week_to;
			public string[] month_to;
		}

		/// <summary>
		/// モニターの読み込み設定
		/// </summary>
		public class MonitorInfo
		{
			public string name;
			public string load;
			public int priority;
		}

		/// <summary>
		/// USB ホワイトリスト (シリアル, コメント)
		/// </summary>
		public class WhiteListInfo
		{
			public string s1701;
			public string s1702;
		}
	}

	/// <summary>
	/// サーバからの応答。flag が 0 のときのみ policy が有効。
	/// </summary>
	public class ReceivedInfo
	{
		public int flag;
		public string message;
		public string clientKey;
		public PolicyInfo policy;
	}
}
