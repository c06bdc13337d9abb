/*
 * Expands %NAME% tokens in a path from the process environment, leaving unknown names in place.
 */
using System;
using System.Text.RegularExpressions;

namespace RecoveryTool.Utilities
{
    public static class Path
    {
        /// <summary>
        /// 環境変数を実際の値に変換する。
        /// </summary>
        /// <param name="path">環境変数が設定されたパス</param>
        /// <returns>変換したパス</returns>
        public static string EnvVarConversion(string path)
        {
            string temp = path;
            if (temp.IndexOf("%") >= 0)
            {
                // %xxx%が見つかるまで繰り返す
                foreach (Match match in Regex.Matches(temp, @"%.+?%"))
                {
                    // Each match is taken from the original string, so inserted values are never
                    // scanned again. For example, %SystemRoot%\x becomes the SystemRoot value
                    // followed by \x. Replace changes every occurrence of the token.
                    string env = Environment.GetEnvironmentVariable(match.Value.Replace("%", ""));
                    if (env != null)
                    {
                        temp = temp.Replace(match.Value, env);
                    }
                }
            }
            return temp;
        }
    }
}
