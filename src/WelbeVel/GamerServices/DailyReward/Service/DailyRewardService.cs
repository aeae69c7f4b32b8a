/*
 * Persists the reward day count and the last reward timestamp through ILoadSave under two fixed
 * keys. LoadSave must be assigned before any load or save. Dates are written and parsed with the
 * same en-GB culture, so the stored text reads back the same way whatever the device culture is.
 * The class also reads the device clock and probes connectivity by fetching the start of a web
 * page.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using WelbeVel.Utility;

namespace WelbeVel.GamerServices.DailyReward.Service
{
    [Serializable]
    public class DailyRewardService : IDailyRewardService
    {
        private const string REWARDED_DAY_PREFIX = "REWARDED_DAY_PREFIX";
        private const string LAST_REWARDED_TIME_PREFIX = "LAST_REWARDED_TIME_PREFIX";

        private ILoadSave loadSave;

        public DailyRewardService()
        {
        }

        #region Public Properties

        public ILoadSave LoadSave
        {
            get
            {
                return loadSave;
            }
            set
            {
                loadSave = value;
            }
        }

        #endregion Public Properties

        #region Public Methods

        public int LoadCurrentDay()
        {
            // Returns 0 when nothing is stored.
            return loadSave.GetInt(REWARDED_DAY_PREFIX, 0);
        }

        public DateTime LoadLastRewardedDay()
        {
            CultureInfo culture = CultureInfo.CreateSpecificCulture("en-GB");

            // The default is MinValue formatted in the same culture, so a fresh install parses
            // back to MinValue. The controller handles that value specially.
            return DateTime.Parse(loadSave.GetString(LAST_REWARDED_TIME_PREFIX, DateTime.MinValue.ToString(culture)), culture);
        }

        public void SaveCurrentDay(int day)
        {
            loadSave.SetInt(REWARDED_DAY_PREFIX, day);
        }

        public void SaveLastRewardedDay(DateTime time)
        {
            CultureInfo culture = CultureInfo.CreateSpecificCulture("en-GB");
            // The general date format drops fractions of a second. The controller compares dates
            // only, so this does not affect it.
            loadSave.SetString(LAST_REWARDED_TIME_PREFIX, time.ToString(culture));
        }

        public DateTime GetSecureTime()
        {
            DateTime dateTime = DateTime.Now;
            return dateTime;
        }

        public bool CheckInternetConnectivity()
        {
            string html = GetHtmlFromUrl("http://google.com");

            // The probe fails on an empty reply, or when the start of the page lacks the expected
            // marker text.
            if(html == string.Empty)
            {
                return false;
            }
            if(!html.Contains("schema.org/WebPage"))
            {
                return false;
            }
            return true;
        }

        #endregion Public Methods

        #region Private Methods

        private string GetHtmlFromUrl(string resource)
        {
            string html = string.Empty;
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(resource);

            try
            {
                // Both timeouts are 4500 ms.
                req.Timeout = 4500;
                req.ReadWriteTimeout = 4500;

                using(HttpWebResponse response = (HttpWebResponse)req.GetResponse())
                {
                    // Status codes from 200 to 298 count as success. Any other code leaves html
                    // empty.
                    bool isSuccess = (int)response.StatusCode < 299 && (int)response.StatusCode >= 200;
                    if(isSuccess)
                    {
                        using(StreamReader sr = new StreamReader(response.GetResponseStream()))
                        {
                            char[] cs = new char[80];
                            // Reads at most 80 characters. Slots the read does not fill stay '\0'
                            // and are appended too.
                            sr.Read(cs, 0, cs.Length);
                            foreach(char ch in cs)
                            {
                                html += ch;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any exception, including a timeout, is reported as an empty page.
                return string.Empty;
            }

            return html;
        }

        #endregion Private Methods
    }
}
