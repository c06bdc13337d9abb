/*
 * Finds personal data in text and keeps it within length limits, serialises flat objects to and
 * from comma-separated lines, converts browser history timestamps, and wraps storage, service and
 * mailslot helpers. Twelve-digit numbers count only if their check digit verifies, and card
 * numbers must pass the Luhn sum. The scanners return how many items they found, and store only
 * the items that fit a character budget. ToObject and ToString read the same properties in Order,
 * so a line written by one can be read back by the other. The drag-and-drop receiver shares one
 * static mailslot among all instances and counts Init and Uninit calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;              // StructLayout
using System.IO;                                   // Path
using System.ServiceProcess;                       // ServiceController
using System.Reflection;                           // BindingFlags
using System.Text.RegularExpressions;              // Regex
using System.Globalization;                        // DateTimeStyles
using System.IO.Pipes;
using Newtonsoft.Json;

using AutoDaily.StorageManager;
using NorlaDor;
using AutoDailyDevKit;
using adjson;

namespace TalviRia
{
	public static class CommonFunc
	{
        //パスワードや口座番号などの情報を取得する
        private static string PRIVATE_INFO_PATTERN = "((?<![0-9])([0-9]{12})(?![0-9])|" + string.Join("|", GlobalParams.FamilyNames) + "|" + string.Join("|", GlobalParams.Prefectures) + "|" + string.Join("|", GlobalParams.RegularEx) + ")";
        #region メッセージ処理（Message）
        /// <summary>メインフォームのメッセージ表示に渡すメソッドを格納する</summary>
        public static Action<string> Message { get; set; }

        #endregion
        #region キーワードなどの文字列を取得する関数（汎用）

        /// <summary>キーワードにマッチした文字をリスト形式で返す</summary>
        /// <param name="text">調査する文章</param>
        /// <param name="keywords">探すキーワード</param>
        /// <param name="maxNum">探すマッチの最大値</param>
        public static List<string> GetKeywordsMatched(string text, string[] keywords, int maxNum = -1)
        {
            // A negative maxNum, the default -1, means no limit, and a maxNum of 0 returns an
            // empty list.
            var retKeywordsMatched = new List<string>();

            // The keywords are joined unescaped into a single alternation, so they act as regex
            // pattern text, and group 1 holds whichever alternative matched.
            foreach (Match match in Regex.Matches(text, $"({string.Join("|", keywords)})", RegexOptions.Singleline))
            {
                if (maxNum >= 0 && maxNum <= retKeywordsMatched.Count)
                {
                    break;
                }
                retKeywordsMatched.Add(match.Groups[1].Value);
            }

            return retKeywordsMatched;
        }

        /// <summary>
        /// Returns the number of every match, but stores only matches that fit within maxStrLength
        /// characters in total. A match that would overflow the budget is skipped, and later
        /// shorter matches are still tried.
        /// </summary>
        public static int GetKeywordsMatched(string text, string[] keywords, int maxStrLength, out string[] keywordsMatched)
        {
            var tmp = new List<string>();
            var strLength = 0;
            var totalMatchCnt = 0;

            foreach (Match match in Regex.Matches(text, $"({string.Join("|", keywords)})", RegexOptions.Singleline))
            {
                // For example, with maxStrLength 5 and matches "abcd", "xyz" and "a": "abcd" is
                // stored (4), "xyz" is skipped because 4+3 > 5, and "a" is stored (5). The return
                // value is 3.
                if (strLength + match.Groups[1].Value.Length <= maxStrLength)
                {
                    tmp.Add(match.Groups[1].Value);
                    strLength += match.Groups[1].Value.Length;
                }
                totalMatchCnt += 1;
            }
            keywordsMatched = tmp.ToArray();

            return totalMatchCnt;
        }
        #endregion

        #region キーワードなどの文字列を取得する関数（マイナンバーなどの表記を象徴するワード・住所に関する単語を見つける）

        /// <summary>正規表現にマッチした文字をリスト形式で返す</summary>
        /// <param name="text">調査する文章</param>
        /// <param name="keywords">探すキーワード</param>
        /// <param name="maxNum">探すマッチの最大値</param>
        public static List<string> GetRegexMatched(string text, string[] keywords, int maxNum = -1)
        {
            var retKeywordsMatched = new List<string>();

            // Each pattern runs separately over the whole text, so matches are grouped by pattern
            // order, not by position in the text.
            for (int i = 0; i < keywords.Length; i++)
            {
                foreach (Match match in Regex.Matches(text, keywords[i], RegexOptions.Singleline))
                {
                    // Once the limit is reached, every later pattern breaks on its first match, so
                    // the list never grows past maxNum.
                    if (maxNum >= 0 && maxNum <= retKeywordsMatched.Count)
                    {
                        break;
                    }
                    // Only group 1 is taken, so each pattern in keywords is expected to contain a
                    // capturing group.
                    retKeywordsMatched.Add(match.Groups[1].Value);
                }
            }

            return retKeywordsMatched;
        }

        /// <summary>個人情報にマッチする文字の情報を得る</summary>
        /// <param name="text">調査する文章</param>
        /// <param name="strLengths">種類ごとの文字列の最大長</param>
        /// <param name="totalPrivateInfoNums">種類ごとのマッチ数</param>
        /// <param name="matchedPrivateInfos">種類ごとにマッチした文字</param>
        public static void GetPrivateInfoMatched(string text, int[] strLengths, out int[] totalPrivateInfoNums, out string[] matchedPrivateInfos)
        {
            // strLengths needs four entries, in the order number, family name, prefecture, regex
            // hit. Verified numbers are masked to "******" plus their last six digits, so
            // "123456789012" becomes "******789012".
            var retRegex = GetMyNumberList(text).Select(str => "******" + str.Substring(6, 6)).ToList();
            var matchedRegex = string.Join(" ", retRegex.Distinct().ToList().ToArray());
            // The space-joined distinct list is cut hard at the length limit, which can split an
            // item in the middle.
            matchedRegex = matchedRegex.Length <= strLengths[0] ? matchedRegex : matchedRegex.Substring(0, strLengths[0]);

            var retFn = GetKeywordsMatched(text, GlobalParams.FamilyNames, -1);
            var matchedFn = string.Join(" ", retFn.Distinct().ToList());
            matchedFn = matchedFn.Length <= strLengths[1] ? matchedFn : matchedFn.Substring(0, strLengths[1]);

            var retKeyword = GetKeywordsMatched(text, GlobalParams.Prefectures, -1);
            var matchedKeyword = string.Join(" ", retKeyword.Distinct().ToList());
            matchedKeyword = matchedKeyword.Length <= strLengths[2] ? matchedKeyword : matchedKeyword.Substring(0, strLengths[2]);

            var retAdd = GetRegexMatched(text, GlobalParams.RegularEx, -1);
            var matchedAdd = string.Join(" ", retAdd.Distinct().ToList());
            matchedAdd = matchedAdd.Length <= strLengths[3] ? matchedAdd : matchedAdd.Substring(0, strLengths[3]);

            // The counts come from the lists before Distinct, so a name that appears three times
            // counts 3 but is shown once.
            totalPrivateInfoNums = new[] { retRegex.Count, retFn.Count, retKeyword.Count, retAdd.Count };
            matchedPrivateInfos = new[] { matchedRegex, matchedFn, matchedKeyword, matchedAdd };
        }

        /// <summary>個人情報にマッチする文字をリスト形式で返す</summary>
        /// <param name="text">調査する文章</param>
        /// <param name="maxStrLength">文字列の最大長</param>
        /// <param name="privateInfoMatched">個人情報にマッチした文字</param>
        public static int GetPrivateInfoMatched(string text, int maxStrLength, out string[] privateInfoMatched)
        {
            privateInfoMatched = new string[] { };
            var tmp = new List<string>();
            var strLength = 0;
            var totalMatchCnt = 0;
            bool bLengthOver = false;

            // In PRIVATE_INFO_PATTERN, group 1 is the whole alternation. Group 2 is set only for a
            // twelve-digit run that has no digit directly on either side. The family names,
            // prefectures and GlobalParams.RegularEx entries are the other alternatives.
            foreach (Match match in Regex.Matches(text, PRIVATE_INFO_PATTERN, RegexOptions.Singleline))
            {
                // Twelve-digit hits must pass the check-digit test. If they fail, they are dropped
                // without being counted. Name and address hits need no such test.
                if (match.Groups[2].Success)
                {
                    // マイナンバーのチェック（In：12桁の数値 Out：正しいマイナンバーか）
                    if (!IsMyNumber(match.Groups[1].Value))
                    {
                        //正しいマイナンバーではない時
                        continue;
                    }
                }

                // Once one match has overflowed the budget, bLengthOver stays set. Every later
                // match is then counted but not stored, even one that would still fit.
                if (!bLengthOver && (strLength + match.Groups[1].Value.Length <= maxStrLength))
                {
                    // A value that is already stored is skipped before the counter, so repeats
                    // inside the budget are counted once. Repeats after the overflow are counted
                    // again.
                    if (tmp.Contains(match.Groups[1].Value))
                    {
                        continue;
                    }
                    tmp.Add(match.Groups[1].Value);
                    strLength += match.Groups[1].Value.Length;
                }
                else
                {
                    // For example, with maxStrLength 10, a two-character name is stored (2). A
                    // valid twelve-digit number then needs 14 characters, so it sets the latch and
                    // only adds to the count.
                    bLengthOver = true;
                }
                totalMatchCnt += 1;
            }

            privateInfoMatched = tmp.ToArray();

            return totalMatchCnt;
        }

        public static int GetPrivateInfoMatched(string text, int maxStrLength, int timeout, out bool bTimeout, out string[] privateInfoMatched)
        {
            bTimeout = false;

            // A negative timeout means no time limit, and the call falls through to the untimed
            // overload.
            if(timeout < 0)
            {
                return GetPrivateInfoMatched(text, maxStrLength, out privateInfoMatched);
            }

            privateInfoMatched = new string[] { };
            var tmp = new List<string>();
            var strLength = 0;
            var totalMatchCnt = 0;
            bool bLengthOver = false;

            //タイムアウトする時間を秒単位で取る
            DateTime endTime = DateTime.Now.AddSeconds(timeout);

            // The clock is checked before each match is handled. With timeout 0 the first match
            // already ends the loop and sets bTimeout, and what was stored so far is returned.
            foreach (Match match in Regex.Matches(text, PRIVATE_INFO_PATTERN, RegexOptions.Singleline))
            {
                //指定時間を過ぎた場合はループを抜ける
                if (endTime <= DateTime.Now)
                {
                    bTimeout = true;
                    break;
                }

                if (match.Groups[2].Success)
                {
                    // マイナンバーのチェック（In：12桁の数値 Out：正しいマイナンバーか）
                    if (!IsMyNumber(match.Groups[1].Value))
                    {
                        //正しいマイナンバーではない時
                        continue;
                    }
                }

                if (!bLengthOver && (strLength + match.Groups[1].Value.Length <= maxStrLength))
                {
                    if (tmp.Contains(match.Groups[1].Value))
                    {
                        continue;
                    }
                    tmp.Add(match.Groups[1].Value);
                    strLength += match.Groups[1].Value.Length;
                }
                else
                {
                    bLengthOver = true;
                }
                totalMatchCnt += 1;
            }

            privateInfoMatched = tmp.ToArray();

            return totalMatchCnt;
        }

        /// <summary>
        /// マイナンバーか判定する
        /// </summary>
        /// <param name="number">String型12桁数値</param>
        /// <returns></returns>
        public static bool IsMyNumber(string number)
        {
            List<int> _sum1 = new List<int>();
            // Expects at least 12 digit characters, with number[11] as the check digit. The loop
            // walks digits 10 down to 0. Digits 10 to 5 get weights 2 to 7, and digits 4 to 0 get
            // weights 2 to 6.
            for (int _i = 0; _i < 11; _i++)
            {
                //String型→int型変換は「数値-48」で可能
                int _value = number[10 - _i] - 0x30;
                int _multi = ((_i < 6) ? (_i + 2) : (_i - 4));
                _sum1.Add(_value * _multi);
            }
            // A remainder of 0 or 1 gives check digit 0, and any other remainder r gives 11 - r.
            // For example, a weighted sum of 35 gives 35 % 11 = 2, so the check digit must be 9.
            int _check = _sum1.Sum() % 11;
            _check = (_check <= 1) ? 0 : (11 - _check);
            return _check == number[11] - 0x30;

        }
        /// <summary>マイナンバーにマッチした文字をリスト形式（リスト：string型）で返す</summary>
        /// <param name="str">調査する文章</param>
        /// <param name="maxNum">探すマッチの最大値</param>
        public static List<string> GetMyNumberList(string str, int maxNum = -1)
        {
            var retString = new List<string>();
            // Group 1 is one non-digit character or a word boundary, group 2 the twelve digits,
            // and group 3 end of text or a non-digit. Group 1 and group 3 keep a twelve-digit
            // slice of a longer digit run from matching.
            foreach (Match match in Regex.Matches(str, @"([^0-9]|\b)([0-9]{12})($|[^0-9])", RegexOptions.Singleline))
            {
                if (maxNum >= 0 && maxNum <= retString.Count)
                {
                    break;
                }
                // The maxNum check runs before validation, so it limits stored numbers, not regex
                // hits.
                var numberString = match.Groups[2].Value;
                //クレジットカード番号ではないことを確認しつつ、12桁の数値かをチェックしている
                if (IsCreditCard(numberString) == false && IsMyNumber(numberString))
                {
                    retString.Add(numberString);
                }
            }

            return retString;
        }

        /// <summary>マイナンバーにマッチした文字をリスト形式で返す</summary>
        /// <param name="str">調査する文章</param>
        /// <param name="maxStrLength">文字列の最大長</param>
        /// <param name="matched">マイナンバーにマッチした文字</param>
        public static int GetMyNumberList(string str, int maxStrLength, out string[] matched)
        {
            var tmp = new List<string>();
            var strLength = 0;
            var totalMatchCnt = 0;

            foreach (Match match in Regex.Matches(str, @"([^0-9]|\b)([0-9]{12})($|[^0-9])", RegexOptions.Singleline))
            {    
                var numberString = match.Groups[2].Value;
                //クレジットカード番号ではないことを確認しつつ、12桁の数値かをチェックしている
                if (IsCreditCard(numberString) == false && IsMyNumber(numberString))
                {
                    // The count includes valid numbers that did not fit the budget. Only the ones
                    // that fit are stored in matched.
                    if (strLength + numberString.Length <= maxStrLength)
                    {
                        tmp.Add(numberString);
                        strLength += numberString.Length;
                    }
                    totalMatchCnt += 1;
                }
            }
            matched = tmp.ToArray();

            return totalMatchCnt;
        }

        /// <summary>クレジットカードにマッチした文字をリスト形式（リスト：string型）で返す</summary>
        /// <param name="str">調査する文章</param>
        public static List<string> GetCreditCardList(string str, int maxNum = -1)
        {
            var retString = new List<string>();

            //半角1文字または行頭を表す正規表現をまとめないと判定がうまくいかないため、()をつける。
            foreach (Match match in Regex.Matches(str, @"([^0-9]|\b)([1-6][0-9]{12,15})($|[^0-9])", RegexOptions.Singleline))
            {
                if (maxNum >= 0 && maxNum <= retString.Count)
                {
                    break;
                }
                // The pattern takes a run of 13 to 16 digits starting with 1 to 6, bounded like
                // the twelve-digit pattern, and only runs that pass the Luhn check are kept.
                var cardNumberStr = match.Groups[2].Value;
                if (IsCreditCard(cardNumberStr) == true)
                {
                    retString.Add(cardNumberStr);
                }
            }

            return retString;
        }

        /// <summary>クレジットカードにマッチした文字をリスト形式で返す</summary>
        /// <param name="str">調査する文章</param>
        /// <param name="maxStrLength">文字列の最大長</param>
        /// <param name="matched">クレジットカードにマッチした文字</param>
        public static int GetCreditCardList(string str, int maxStrLength, out string[] matched)
        {
            var tmp = new List<string>();
            var strLength = 0;
            var totalMatchCnt = 0;

            //半角1文字または行頭を表す正規表現をまとめないと判定がうまくいかないため、()をつける。
            foreach (Match match in Regex.Matches(str, @"([^0-9]|\b)([1-6][0-9]{12,15})($|[^0-9])", RegexOptions.Singleline))
            {
                var cardNumberStr = match.Groups[2].Value;
                if (IsCreditCard(cardNumberStr) == true)
                {
                    if (strLength + cardNumberStr.Length <= maxStrLength)
                    {
                        tmp.Add(cardNumberStr);
                        strLength += cardNumberStr.Length;
                    }
                    totalMatchCnt += 1;
                }
            }
            matched = tmp.ToArray();

            return totalMatchCnt;
        }

        /// <summary>
        /// クレジットカード番号か判定する
        /// Luhnアルゴリズム
        /// </summary>
        /// <param name="number">String型13桁～16桁数値</param>
        /// <returns></returns>
        public static bool IsCreditCard(string number)
        {
            // Lengths outside 13 to 16 are rejected before any digit is read. Every other digit
            // from the right, starting with the second one, is doubled.
            int _length = number.Length;
            int _sum = 0;
            bool _is_double = false;

            //クレジットカード番号に満たない桁数ならfalse
            if (_length < 13 || _length > 16)
            {
                return false;
            }

            //Luhnアルゴリズム
            for(int _i = _length - 1; _i >= 0; _i--)
            {
                //String型→int型変換は数値-48(String型→int型変換は「数値-48」で可能)
                int _value = number[_i] - 0x30;
                // For example, "4111111111111111" gives 8 from the undoubled ones, 14 from the
                // seven doubled ones, and 8 from the doubled leading 4. That makes 30, and 30 % 10
                // == 0, so the number is valid.
                if (_is_double)
                {
                    _value *= 2;
                }
                // Adding the tens digit and the ones digit folds a doubled value above 9 into its
                // digit sum, so 7 doubled is 14, which counts as 1 + 4 = 5.
                _sum += _value / 10;
                _sum += _value % 10;
                _is_double = !_is_double;
            }

            return (_sum % 10) == 0;
        }
        #endregion

        #region カンマ付きの行情報（1行目に属性情報が記載されている）を指定クラスに変換する

		/// <summary>
		/// Creates a T and fills its properties carrying the order attribute, in ascending Order,
		/// from the comma-separated columns of line. Commas inside quotes are not treated
		/// specially. Returns null if the column count differs from T's public property count, or
		/// if any DateTime, int, long or bool column fails to parse.
		/// </summary>
		public static T ToObject<T>(string line, Type orderAttributeType = null) where T : class, new()
		{
			var obj = (T)Activator.CreateInstance(typeof(T));
			var propertyInfos = obj.GetType();
			var assignmentValues = line.Split(',');

			if (assignmentValues.Length != propertyInfos.GetProperties().Length)
			{
				return default(T);
			}

            // Without an explicit attribute type, OrderAttribute is used. The Order value is read
            // through dynamic, so any attribute type with an Order member works.
            var attrType = orderAttributeType == null ? typeof(OrderAttribute) : orderAttributeType;
			int index = 0;
			var properties = from propertyInfo in propertyInfos.GetProperties(BindingFlags.Public | BindingFlags.Instance)
			                 where Attribute.IsDefined(propertyInfo, attrType)
			                 orderby ((dynamic)propertyInfo.GetCustomAttributes(attrType, false).Single()).Order
			                 select propertyInfo;

			var dateTimeType = typeof(DateTime);
			var stringType = typeof(string);
			var intType = typeof(int);
			var longType = typeof(long);
			var boolType = typeof(bool);
			foreach (var property in properties)
			{
				// index moves on for every ordered property, including ones of unsupported types.
				// Each property therefore consumes one column even when nothing is assigned.
				var assignmentValue = assignmentValues[index];
				{
					if (property.PropertyType == dateTimeType)
					{
						DateTime dt;
						// The en-US culture matches the culture ToString uses to write DateTime
						// columns.
						if (!DateTime.TryParse(assignmentValue, new CultureInfo("en-US"), DateTimeStyles.None, out dt))
						{
							return default(T);
						}
						else
						{
							property.SetValue(obj, dt, null);
						}
					}
					else if (property.PropertyType == stringType)
					{
						// Only the double quotes that ToString wraps around string values are
						// stripped. Inner spaces are kept.
						property.SetValue(obj, assignmentValue.Trim(new[] { '\"' }), null);
					}
					else if (property.PropertyType == intType)
					{
						int val;
						if (!int.TryParse(assignmentValue, out val))
						{
							return default(T);
						}
						else
						{
							property.SetValue(obj, val, null);
						}
					}
					else if (property.PropertyType == longType)
					{
						long val;
						if (!long.TryParse(assignmentValue, out val))
						{
							return default(T);
						}
						else
						{
							property.SetValue(obj, val, null);
						}
					}
					else if (property.PropertyType == boolType)
					{
						bool val;
						if (!bool.TryParse(assignmentValue, out val))
						{
							return default(T);
						}
						else
						{
							property.SetValue(obj, val, null);
						}
					}
					else
					{
						// 何もしない
					}
				}

				index += 1;
			}

			return obj;
		}

		/// <summary>
		/// Looks only at the property with the lowest Order. It returns true with that value if it
		/// is a DateTime, and false with a zero DateTime otherwise, or when no property has the
		/// attribute.
		/// </summary>
		public static bool GetDateTimeRegistered<T>(T t, out DateTime dateTime) where T : class, new()
		{
			dateTime = new DateTime(0);

			var properties = from propertyInfo in t.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
							 where Attribute.IsDefined(propertyInfo, typeof(OrderAttribute))
							 orderby ((OrderAttribute)propertyInfo.GetCustomAttributes(typeof(OrderAttribute), false).Single()).Order
							 select propertyInfo;

			foreach (var property in properties)
			{
				var value = property.GetValue(t, null);
				if (!(value is DateTime))
				{
					break;
				}

				dateTime = (DateTime)value;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Writes the attributed properties in ascending Order as one comma-joined line that
		/// ToObject can read back. DateTime uses DATE_TIME_FORMAT in en-US, and values of other
		/// types add no column.
		/// </summary>
		public static string ToString<T>(T t) where T : class, new()
		{
			var properties = from propertyInfo in t.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
							 where Attribute.IsDefined(propertyInfo, typeof(OrderAttribute))
							 orderby ((OrderAttribute)propertyInfo.GetCustomAttributes(typeof(OrderAttribute), false).Single()).Order
							 select propertyInfo;

			var valueArray = new List<string>();
			foreach (var property in properties)
			{
				var value = property.GetValue(t, null);
				if (value is DateTime)
				{
                    valueArray.Add(((DateTime)value).ToString(AutoDailyDevKit.GlobalParams.DATE_TIME_FORMAT, new CultureInfo("en-US")));
                }
				else if (value is string)
				{
					// Commas inside a string become spaces so the value cannot split into extra
					// columns when ToObject splits the line.
					valueArray.Add(string.Format("\"{0}\"", ((string)value).Replace(',', ' ')));
				}
				else if (value is int)
				{
					valueArray.Add(((int)value).ToString());
				}
				else if (value is long)
				{
					valueArray.Add(((long)value).ToString());
				}
				else if (value is bool)
				{
					valueArray.Add(((bool)value).ToString());
				}
				else
				{
					// 何もしない
				}
			}

			return string.Join(",", valueArray);
		}
        #endregion

        #region ファイル操作情報を登録する関数群

        /// <summary>
        /// Builds a FileOperationInfoEx for filePath and hands it to detected. Nothing happens
        /// without a callback.
        /// </summary>
        public static void RegisterFileOperationInfo(string filePath, int operationType, Action<FileOperationInfoEx> detected)
        {
            if (detected == null)
            {
                return;
            }

            // Files ending in .tmp, in any case, are ignored for every operation type except 0.
            if ((operationType != 0) && filePath.EndsWith(".tmp", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            long fileSize = 0;
            DateTime created = new DateTime(0), updated = new DateTime(0), access = new DateTime(0);
            // If the file is missing or cannot be read, size stays 0 and the three times stay at
            // DateTime tick 0. The event is still raised.
            try
            {
                if (File.Exists(filePath))
                {
                    var info = new FileInfo(filePath);
                    fileSize = info.Length;
                    created = info.CreationTime;
                    updated = info.LastWriteTime;
                    access = info.LastAccessTime;
                }
            }
            catch (Exception)
            {
                // Do Nothing.
            }
            string hash = "";

            var fileName = Path.GetFileName(filePath);
            // Path and name are cut to their first 250 characters, so a 300-character path is
            // reported by its first 250. Hash and program path are always empty here.
            var longPath = filePath.Length <= 250 ? filePath : filePath.Substring(0, 250);
            var longFileName = fileName.Length <= 250 ? fileName : fileName.Substring(0, 250);

            if (detected != null)
            {
                detected(new FileOperationInfoEx()
                {
                    OperationDateTime = DateTime.Now,
                    FileName = longFileName,
                    FilePath = longPath,
                    FileSize = fileSize,
                    Hash = hash,
                    ProgramPath = "",
                    CreatedDateTime = created,
                    UpdatedDateTime = updated,
                    LastAccessDateTime = access,
                    OperationType = operationType,
                });
            }
        }
        #endregion

        #region その他の関数

        #region サーバーエージェントがインストールされているかどうかを判定する
        /// <summary>
        /// Returns true only if a ServiceController for the named service on the local machine
        /// reports that same name, compared without regard to case. Any exception leaves the result
        /// false.
        /// </summary>
        public static bool ServerAgentInstalled()
        {
            bool match = false;
            try //サーバーエージェントがインストールされているかどうかを判定する
            {
                using (ServiceController s = new ServiceController("AhkServerAgent", "."))
                {
                    if (String.Compare("AhkServerAgent", s.ServiceName, true) == 0)
                    {
                        match = true;
                    }
                }
            }
            catch (System.Exception)
            {
            }

            return match;
        }
        #endregion

        #region ダウングレードする場合の文書を取得する
        /// <summary>ダウングレードする場合の文書を取得する</summary>
        public static string Get_Local_DownLevel_Document => Properties.Resources.Local_DownLevel_Document;
        #endregion

        #region ポリシー情報を取得（読み込み）する

        /// <summary>ポリシー情報を書き込む</summary>
        /// <param name="str">Presenterから受け取った文字列</param>
        public static bool WritePolicyInfo(string str)
        {
            return UserStorageManager.Instance.WritePolicyInfo(str);
        }

        public static bool WriteReceivedInfo(ReceivedInfo receivedInfo)
        {
            return UserStorageManager.Instance.WritePolicyInfo(receivedInfo);
        }

        /// <summary>
        /// On success, only the policy part of the stored ReceivedInfo is returned. On failure,
        /// policyInfo stays null.
        /// </summary>
        public static bool ReadPolicy(out PolicyInfo policyInfo)
        {
            policyInfo = null;

            ReceivedInfo readReceivedInfo;
            if (UserStorageManager.Instance.ReadPolicyInfo(out readReceivedInfo))
            {
                policyInfo = readReceivedInfo.policy;
                return true;
            }
            return false;
        }

        public static bool ReadReceivedInfo(out ReceivedInfo receivedInfo)
        { 
            if (UserStorageManager.Instance.ReadPolicyInfo(out receivedInfo))
            {
                return true;
            }
            return false;
        }
        #endregion
        #region ユーザー設定情報を読み込む／書き込む
        public static UserSettings ReadUserSettings(out string userSettingsFilePath)
        {
            UserSettings userSettings = new UserSettings();
            userSettingsFilePath = "";

            // The shared lock keeps this read from overlapping WriteUserSettings. The value from
            // the storage call replaces the UserSettings created above.
            lock (GlobalParams.UserSettingsLockObj)
            {
                UserStorageManager.Instance.ReadUserSetting(out userSettings);
            }
            // The path is read after the lock is released, from the storage manager singleton,
            // while WriteUserSettings reports its path from AutoDailyDevKit.GlobalParams.
            userSettingsFilePath = NorlaDor.Singleton<UserStorageManager>.Instance.UserStoragePath;
            return userSettings;
        }

        public static void WriteUserSettings(UserSettings userSettings, out string userSettingsFilePath)
        {
            userSettingsFilePath = "";
            lock (GlobalParams.UserSettingsLockObj)
            {
                UserStorageManager.Instance.WriteUserSetting(userSettings);
            }
            userSettingsFilePath = AutoDailyDevKit.GlobalParams.UserStoragePath;
        }
        #endregion
        #region chromiumの備考の時刻表記の時間をdatetime形式に変換する
        // 1970年1月1日 0時(UTC)
        private static readonly DateTime _unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        //chrome://history の時刻表記は1601年1月1日(UTC)からのマイクロ秒
        //UnixTimestamp(秒) = 値 ÷ 1,000,000 - 11,644,473,600 で1970年からの秒数に直す
        //UTCなので、ToLocalTime()で現地時刻に直しておきましょう
        public static DateTime ConvertChromiumTimeToDateTime(long accessTimeRaw)
        {
            DateTime convertedTime;
            DateTime tempTime = _unixEpoch;
            // The raw value is in microseconds since 1601-01-01 UTC, and 11644473600 seconds
            // separate 1601 from 1970. For example, 11644473601500000 gives 11644473601 -
            // 11644473600 = 1 second after 1970.
            tempTime = tempTime.AddSeconds((accessTimeRaw / 1000000) - 11644473600);
            convertedTime = tempTime.ToLocalTime();
            // The sub-second remainder is added after the local-time conversion. In the example,
            // 500000 microseconds becomes 500 milliseconds.
            convertedTime = convertedTime.AddMilliseconds((accessTimeRaw % 1000000) / 1000);

            return convertedTime;
        }
        #endregion

        /// <summary>FireFoxの時刻データをチェックしやすい形に変換する</summary>
        /// <param name="accessTimeRaw">アクセス時刻</param>
        public static DateTime ConvertFireFoxTimeToDateTime(long accessTimeRaw)
        {
            DateTime convertedTime;
            DateTime tempTime = _unixEpoch;
            // Firefox values are microseconds since 1970-01-01 UTC, so no epoch offset is
            // subtracted.
            tempTime = tempTime.AddSeconds(accessTimeRaw / 1000000);
            convertedTime = tempTime.ToLocalTime();
            convertedTime = convertedTime.AddMilliseconds(( accessTimeRaw % 1000000) / 1000);

            return convertedTime;
        }

        /// <summary>表記変換・クロムの場合</summary>
        /// <param name="accessTime">アクセス時刻</param>
        public static long ConvertDateTimeToChromiumTime(DateTime accessTime)
        {
            // The inverse of the Chromium conversion: local time goes to UTC, the seconds since
            // 1970 gain the 1601 offset, and the result is scaled to microseconds, with any
            // fraction truncated by the cast.
            return (long)(((accessTime.ToUniversalTime() - _unixEpoch).TotalSeconds + 11644473600) * 1000000);
        }

        public static long ConvertDateTimeToFireFoxTime(DateTime accessTime)
        {
            return  (long)((accessTime.ToUniversalTime() - _unixEpoch).TotalSeconds * 1000000);
        }

        #region パイプ処理
        /// <summary>
        /// All instances share one static MailslotReceiver and one static callback chain. Each
        /// instance adds its own action in Init and removes it in Uninit.
        /// </summary>
        public class DoDragAndDropMailslotReceiver
        {
            /// <summary>
            /// Counts active Init calls. The mailslot is started on the first call and stopped when
            /// the count returns to zero.
            /// </summary>
            private static int InitCnt = 0;
            private static AutoDailyDevKit.MailslotReceiver Receiver = null;

            private static object lockObj = new object();

            private static Action<DoDragAndDropInfo> Detected = null;
            private Action<DoDragAndDropInfo> action;

            /// <summary>
            /// A sequential Unicode record: an int size followed by a path stored inline as 260
            /// UTF-16 characters. This is the layout passed to Receiver.Init as the record type.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct DoDragAndDropInfo
            {
                public int size;                                    // レコードサイズ
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
                public string path;         // ファイルパス
            }

            public static DoDragAndDropMailslotReceiver Create(Action<string> message = null)
            {
                return new DoDragAndDropMailslotReceiver(
                    GlobalParams.DO_DRAG_AND_DROP_MAILSLOT_NAME,
                    message);
            }

            private DoDragAndDropMailslotReceiver(string mailslotName, Action<string> message)
            {
                // The receiver is created only by the first constructor call. Later instances
                // reuse it and ignore their own mailslot name and message callback.
                if (Receiver == null)
                {
                    Receiver = MailslotReceiver.Create(
                        mailslotName,
                        message);
                }
            }

            public void Init(Action<DoDragAndDropInfo> action, bool bAllAccess = false)
            {
                lock (lockObj)
                {
                    this.action = action;
                    Detected += action;
                    // Only the first Init registers with the mailslot. The lambda reads the static
                    // Detected on each message, so actions added by later Init calls are reached
                    // without registering again.
                    if (InitCnt++ == 0)
                    {
                        Receiver.Init<DoDragAndDropInfo>((info) => Detected?.Invoke(info), bAllAccess);
                    }
                }
            }

            public void Uninit()
            {
                lock (lockObj)
                {
                    if (InitCnt > 0)
                    {
                        Detected -= action;
                        // Uninit on an instance whose count has already reached zero does nothing,
                        // because of the InitCnt > 0 guard. The mailslot stops only when the last
                        // active Init is undone.
                        if (--InitCnt == 0)
                        {
                            Receiver.Uninit();
                        }
                    }
                }
            }

        }
        #endregion

        #endregion
    }
}
