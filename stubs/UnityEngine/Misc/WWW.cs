// Stand-in for UnityEngine.WWW: fetches an http(s) address with HttpClient; yield it to wait for the answer.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;

        public WWW(string url)
        {
            this.url = url;
            Task.Run(() => Fetch(url));
        }

        async Task Fetch(string address)
        {
            try
            {
                using (HttpResponseMessage response = await s_Client.GetAsync(address))
                {
                    m_Bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            finally
            {
                m_Done = true;
            }
        }

        public string url { get; private set; }
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public string error { get { return m_Done ? m_Error : null; } }
        public override bool keepWaiting { get { return !m_Done; } }
    }
}
