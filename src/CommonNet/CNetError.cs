/*
 * Carries an ErrorNum result, starting at SUCCESS, and formats a fixed unexpected-error message
 * ending in the code's numeric value.
 */
namespace CommonNet
{
    public class CNetError
    {
        CNetError()
        {
            m_sError = ErrorNum.SUCCESS;
        }

        public ErrorNum m_sError { get; set; }

        public static string GetErrorMessage(ErrorNum errNum)
        {
            string s = string.Format("예기치 않은 오류가 발생하였습니다. [{0}]", (short)errNum);

            return s;
        }
    }
}
