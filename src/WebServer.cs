/*
 * Runs game-server calls through one persistent component that sends queued requests one at a time
 * and routes each result back into the game. Callers enqueue an API name, a payload dictionary and
 * a route type. The WebRequest coroutine moves that entry into m_pNowRequestData, serializes and
 * encrypts the payload into a hex form field, posts it, then decodes and parses the reply. A
 * parsed reply either updates game managers through ParseWebRequestData and ParseGlobalData and
 * then notifies the scene through SuccessWebRequestData, or goes to FailWebRequestData. The
 * coroutine and Update share the current request, busy flag, queue and timer, and Update abandons
 * a request after ten seconds and offers a retry of that same request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Net.Json;
using System;

/// <summary>
/// Component kept alive across scene loads. StartWebRequest starts a new send only when no request
/// is marked in progress; the rest wait in m_qWebRequestsDataList. Panels and callbacks are reached
/// through whichever controller sits on the object named SceneController.
/// </summary>
public class WebServer : MonoBehaviour
{
    /// <summary>
    /// One call as it moves through the pipeline. StartWebRequest fills in the API name, payload
    /// and flags. WebRequest attaches the UnityWebRequest, and WebParsingForJson stores the decoded
    /// "ret" object so completion callbacks can read response fields after parsing.
    /// </summary>
    public class RequestData
    {
        /// <summary>
        /// Selects the URL route and form layout in WebRequest. Open posts to /open/ and Auth to
        /// /auth/. Play, and any other value, posts to /play/ with the session id added. The
        /// downAssetBundle and getCountryCode APIs ignore this value entirely.
        /// </summary>
        public enum Type
        {
            Open,
            Auth,
            Play,
        }
        /// <summary>
        /// Besides forming the URL, this string is the switch key for every parse, success and
        /// failure dispatch. It also drives special cases such as downAssetBundle, getCountryCode
        /// and explore/start, so names must match those literals exactly, including case.
        /// </summary>
        public string m_strApi;
        /// <summary>
        /// Request payload. It is serialized with MiniJSON for sending and read back by many parse
        /// and completion handlers for keys such as ids, types and flags, so its keys must match
        /// what those handlers index.
        /// </summary>
        public Dictionary<string, object> m_dData;
        /// <summary>
        /// Affects only the loading panel opened before the send; the panel opened after the send
        /// ignores it.
        /// </summary>
        public bool m_isShowLoading;
        public Type m_eType;
        /// <summary>
        /// Created inside WebRequest and disposed either in DesposeWebRequest or by the timeout
        /// path in Update; a retry replaces it with a newly built request.
        /// </summary>
        public UnityWebRequest m_pUnityWebRequest;
        /// <summary>
        /// Set only when a game-server reply has no "err" object; it holds that reply's "ret"
        /// collection for the success callbacks.
        /// </summary>
        public JsonObjectCollection m_pRecvData;
    }

    //singleton
    private static WebServer m_Instance = null;
    /// <summary>
    /// Lazily creates a host GameObject when no instance exists. AddComponent runs Awake
    /// immediately, so the queue exists and m_Instance is assigned before the getter returns it.
    /// </summary>
    public static WebServer Instance
    {
        get
        {
            if (m_Instance == null)
            {
                var go = new GameObject("WebServer");
                m_Instance = go.AddComponent<WebServer>();
            }
            return m_Instance;
        }
    }


    private string m_strServerDomain;//server domain
    private string m_strTicket;//access token

    /// <summary>
    /// True from the start of WebRequest until DesposeWebRequest or the timeout clears it. It gates
    /// both the start check in StartWebRequest and the timer in Update.
    /// </summary>
    private bool m_isRequesting;
    /// <summary>
    /// FIFO of waiting requests. The head is dequeued only when a new request begins, never on a
    /// retry, so a retried request keeps its place ahead of the queue.
    /// </summary>
    private Queue<RequestData> m_qWebRequestsDataList;

    /// <summary>
    /// The request being sent or awaiting retry. It survives a timeout so ReWebRequest can resend
    /// it, and only DesposeWebRequest sets it to null.
    /// </summary>
    private RequestData m_pNowRequestData;

    /// <summary>
    /// Seconds since the current send began. Update advances it only while m_isRequesting is true,
    /// and WebRequest resets it at the start of every send.
    /// </summary>
    private float m_fRequestTimer = 0f;

    /// <summary>
    /// Handle of the running coroutine, kept so Update can stop exactly that coroutine on timeout.
    /// </summary>
    IEnumerator m_cWebRequest = null;

    /// <summary>
    /// DontDestroyOnLoad keeps the queue and the current request alive across scene changes. The
    /// scene controllers are looked up again by name on each use, so they are never cached here.
    /// </summary>
    private void Awake()
    {
        DontDestroyOnLoad(this);
        m_Instance = this;

        m_isRequesting = false;
        m_qWebRequestsDataList = new Queue<RequestData>();
    }

    /// <summary>
    /// Watchdog for the request coroutine. Example: at 60 frames per second deltaTime is about
    /// 0.0167, so roughly 600 frames after the send began the timer reaches 10 and the request is
    /// abandoned.
    /// </summary>
    private void Update()
    {
        if (m_isRequesting == true)
        {
            //if response is late, popup
            m_fRequestTimer += Time.deltaTime;
            // The coroutine is stopped before it can reach DesposeWebRequest, so this block closes
            // the loading panel and disposes the request itself. m_pNowRequestData and the queue
            // are left as they are, and nothing more is sent until ReWebRequest or a later
            // StartWebRequest.
            if (m_fRequestTimer >= 10f)
            {
                CloseLoadingPanel();

                m_fRequestTimer = 0f;

                m_isRequesting = false;
                // Once the coroutine is stopped, no success, failure or queue-advance step runs
                // for this request.
                StopCoroutine(m_cWebRequest);

                m_pNowRequestData.m_pUnityWebRequest.Dispose();

                // Builds the payload handed to the retry dialog: the API name under "api" and the
                // original request under "requestData".
                JsonObjectCollection json = new JsonObjectCollection();
                json.Add(new JsonStringValue("api", m_pNowRequestData.m_strApi));
                
                JsonTextParser t_parser = new JsonTextParser();
                // Converts the payload dictionary to a JsonObjectCollection by serializing it with
                // MiniJSON and reparsing the text with the System.Net.Json parser. The cast
                // assumes m_dData serializes to a JSON object; a null payload would not produce
                // one.
                JsonObjectCollection t_data = (JsonObjectCollection)t_parser.Parse(MiniJSON.Json.Serialize(m_pNowRequestData.m_dData));
                t_data.Name = "requestData";
                json.Add(t_data);

                // The ReWebRequest panel state is what links this dialog to a later resend. In the
                // login scene OpenOkCancelPanel drops the json argument.
                OpenOkCancelPanel(LanguageManager.GetInst().GetText("WEB_SERVER_DELAY"), UI_OkCancel.State.ReWebRequest, true, json);   
            }
        }
    }

    /// <summary>
    /// Must be set before any Open, Auth or Play request is built, because the builders put it
    /// unchanged in front of the route. A trailing slash here would produce a double slash before
    /// the route segment.
    /// </summary>
    public void SetServerDomain(string domain)
    {
        m_strServerDomain = domain;
    }

    public void SetTicket(string ticket)
    {
        m_strTicket = ticket;
    }

    /// <summary>
    /// Reports the busy flag only. Queued requests do not count, and the flag is false while a
    /// timed-out request waits for a retry.
    /// </summary>
    public bool GetIsRequesting()
    {
        return m_isRequesting;
    }

    /// <summary>
    /// Builds the POST for /open/ routes but does not send it. Tab, newline and carriage-return
    /// characters are removed from the whole JSON text, including inside string values. The text is
    /// then encrypted by SubUtill and sent as lowercase hex in the single form field "p".
    /// </summary>
    public UnityWebRequest RequestOpen(string strApi, string strData)
    {
        strData = strData.Replace("\t", string.Empty);
        strData = strData.Replace("\n", string.Empty);
        strData = strData.Replace("\r", string.Empty);

        string strUrl = m_strServerDomain + "/open/" + strApi;
        // Logs the API, URL and plaintext payload before encryption.
        SubUtill.ShowLog("Web Request URL : " + strApi + "\n" + strUrl + strData);
        // BitConverter.ToString yields uppercase byte pairs joined by dashes; removing the dashes
        // and lowering gives plain hex. Example: bytes 0x0A and 0xFF become "0A-FF" and then
        // "0aff", two characters per byte. The reply decoder in WebRequestSuccess reverses this by
        // reading two characters per byte.
        string strPostData = BitConverter.ToString(SubUtill.EncryptStringToBytes(strData)).Replace("-", string.Empty).ToLower();

        WWWForm form = new WWWForm();
        form.AddField("p", strPostData);

        return UnityWebRequest.Post(strUrl, form);
    }

    /// <summary>
    /// Same as RequestOpen apart from the /auth/ route segment. A change to the payload encoding
    /// has to be made in all three builders to stay consistent.
    /// </summary>
    public UnityWebRequest RequestAuth(string strApi, string strData)
    {
        strData = strData.Replace("\t", string.Empty);
        strData = strData.Replace("\n", string.Empty);
        strData = strData.Replace("\r", string.Empty);

        string strUrl = m_strServerDomain + "/auth/" + strApi;
        SubUtill.ShowLog("Web Request URL : " + strApi + "\n" + strUrl + "\n" + strData);
        string strPostData = BitConverter.ToString(SubUtill.EncryptStringToBytes(strData)).Replace("-", string.Empty).ToLower();

        WWWForm form = new WWWForm();
        form.AddField("p", strPostData);

        return UnityWebRequest.Post(strUrl, form);
    }

    /// <summary>
    /// Same encoding as the other builders, plus an unencrypted "sessId" field read from
    /// PlayerManager when the request is built. A retry rebuilds the request through this method,
    /// so it sends whatever session id is current at retry time.
    /// </summary>
    public UnityWebRequest RequestPlay(string strApi, string strData)
    {
        strData = strData.Replace("\t", string.Empty);
        strData = strData.Replace("\n", string.Empty);
        strData = strData.Replace("\r", string.Empty);

        string strUrl = m_strServerDomain + "/play/" + strApi;
        SubUtill.ShowLog("Web Request URL : " + strApi + "\n" + strUrl + "\n" + strData);
        string strPostData = BitConverter.ToString(SubUtill.EncryptStringToBytes(strData)).Replace("-", string.Empty).ToLower();

        WWWForm form = new WWWForm();
        form.AddField("p", strPostData);
        form.AddField("sessId", PlayerManager.GetInst().m_strSessionId);

        return UnityWebRequest.Post(strUrl, form);
    }

    //add request
    public void StartWebRequest(string api, Dictionary<string, object> data, bool isShowLoading, RequestData.Type type)
    {
        // Wraps the call in a RequestData and enqueues it. The payload dictionary is stored by
        // reference, so changing it after this call, before the send, changes what is sent and
        // what the handlers later read.
        RequestData t_request = new RequestData();
        t_request.m_strApi = api;
        t_request.m_dData = data;
        t_request.m_isShowLoading = isShowLoading;
        t_request.m_eType = type;
        m_qWebRequestsDataList.Enqueue(t_request);
        SubUtill.ShowLog("Web Request Add : " + t_request.m_strApi + "\n" + MiniJSON.Json.Serialize(t_request.m_dData));

        // If nothing is marked in progress, the send starts here. Otherwise the running coroutine
        // picks up this entry after finishing the current one. While a timed-out request waits for
        // a retry the flag is false, so this call dequeues the next entry and replaces
        // m_pNowRequestData.
        if (m_isRequesting == false)
        {
            m_cWebRequest = WebRequest(true);
            StartCoroutine(m_cWebRequest);
        }
    }

    //next request
    void RemainWebRequest()
    {
        // Called at the end of WebRequest, after DesposeWebRequest has cleared the busy flag. The
        // new coroutine runs synchronously up to its first yield, so the flag is set again and the
        // next entry is dequeued before the old coroutine returns.
        m_cWebRequest = WebRequest(true);
        StartCoroutine(m_cWebRequest);
    }

    //nowRequest retry
    public void ReWebRequest()
    {
        // Passing false keeps m_pNowRequestData instead of dequeuing, so the same API and payload
        // are rebuilt into a fresh UnityWebRequest. This needs m_pNowRequestData to be set, which
        // holds after a timeout but not after DesposeWebRequest.
        m_cWebRequest = WebRequest(false);
        StartCoroutine(m_cWebRequest);
    }

    //dispose web request data
    void DesposeWebRequest()
    {
        // Keeps the loading panel open only when explore/start succeeded at the HTTP level,
        // meaning status 200 and no error; any other API, status or error closes it. Example:
        // explore/start answered with status 500 closes the panel, while a 200 carrying an "err"
        // object leaves closing to the failure path.
        if (m_pNowRequestData.m_strApi.Equals("explore/start") == false || m_pNowRequestData.m_pUnityWebRequest.responseCode != 200L || m_pNowRequestData.m_pUnityWebRequest.error != null)
        {
            CloseLoadingPanel();
        }

        // Releases the request. m_pNowRequestData becomes null on the next line, so nothing may
        // read it until the next request starts.
        m_pNowRequestData.m_pUnityWebRequest.Dispose();
        m_pNowRequestData = null;
        // Clearing the flag is what allows the following RemainWebRequest or StartWebRequest to
        // begin a send.
        m_isRequesting = false;
    }

    int ParseWWWResponseCode(string statusLine)
    {
        string[] components = statusLine.Split(' ');
        return int.Parse(components[1]);
    }


    // web request coroutine
    IEnumerator WebRequest(bool isNewRequest)
    {
        // Set first so that StartWebRequest calls made meanwhile only enqueue, and so that the
        // Update watchdog starts counting.
        m_isRequesting = true;

        // A new request takes the head of the queue, and a retry reuses m_pNowRequestData. Dequeue
        // throws on an empty queue, so this path depends on an entry having been enqueued first.
        if (isNewRequest == true)
        {
            m_pNowRequestData = m_qWebRequestsDataList.Dequeue();
        }

        // Only this opening panel honours m_isShowLoading.
        if (m_pNowRequestData.m_isShowLoading == true)
        {
            OpenLoadingPanel(LanguageManager.GetInst().GetText("REQUESTING") + "\n" + m_pNowRequestData.m_strApi  + "\n" + LanguageManager.GetInst().GetText("WEB_REQUEST_START"));
        }

        SubUtill.ShowLog("Web Request Start : " + m_pNowRequestData.m_strApi + "\n" + MiniJSON.Json.Serialize(m_pNowRequestData.m_dData));

        // Reset here so that each send, a retry included, gets the full ten seconds.
        m_fRequestTimer = 0f;

        
        //request
        if (m_pNowRequestData.m_strApi.Equals("downAssetBundle") == true)
        {
            // The asset bundle download does not use the encrypted server routes. Its URL is
            // assembled from a fixed base and fixed path segments, ignoring m_strServerDomain and
            // the Type field.
            string t_strCdnUrl = string.Empty;
            t_strCdnUrl = "http://underworld-cdn.example/global";

            string t_strOsType = string.Empty;
            t_strOsType = "Android";

            string t_strServerType = string.Empty;
            t_strServerType = "server2";

            // The resulting URL has the shape base/segment/segment/AssetBundles/, followed by
            // "csv_", the bundle version and a fixed extension.
            string t_strMacTestPath = t_strCdnUrl + "/" + t_strOsType + "/" + t_strServerType + "/AssetBundles/";

            // The version number appears both in the file name and as the cache version argument,
            // and a CRC of 0 turns off the CRC check. Unity's cache can therefore reuse a bundle
            // already downloaded under the same version.
            m_pNowRequestData.m_pUnityWebRequest = UnityWebRequest.GetAssetBundle(t_strMacTestPath + "csv_" + PlayerManager.GetInst().m_iAssetBundleVer + ".underworld", (uint)PlayerManager.GetInst().m_iAssetBundleVer, 0u);
        }
        else if (m_pNowRequestData.m_strApi.Equals("getCountryCode") == true)
        {
            // The country lookup is a plain GET to a fixed public JSON endpoint, so its reply is
            // unencrypted JSON. Later steps special-case this API name for that reason.
            m_pNowRequestData.m_pUnityWebRequest = UnityWebRequest.Get("http://ip-api.com/json/");
        }
        else if (m_pNowRequestData.m_eType == RequestData.Type.Open)
        {
            // Open, Auth and Play requests all send the MiniJSON serialization of the payload
            // dictionary. Any Type other than Open or Auth uses the Play builder.
            m_pNowRequestData.m_pUnityWebRequest = RequestOpen(m_pNowRequestData.m_strApi, MiniJSON.Json.Serialize(m_pNowRequestData.m_dData));
        }
        else if (m_pNowRequestData.m_eType == RequestData.Type.Auth)
        {
            m_pNowRequestData.m_pUnityWebRequest = RequestAuth(m_pNowRequestData.m_strApi, MiniJSON.Json.Serialize(m_pNowRequestData.m_dData));
        }
        else
        {
            m_pNowRequestData.m_pUnityWebRequest = RequestPlay(m_pNowRequestData.m_strApi, MiniJSON.Json.Serialize(m_pNowRequestData.m_dData));   
        }
        
        // Chunked transfer is turned off for every request built above, before it is sent.
        m_pNowRequestData.m_pUnityWebRequest.chunkedTransfer = false;
        // The coroutine waits on the send operation and resumes only when the transfer ends,
        // unless Update stops it first on timeout.
        yield return m_pNowRequestData.m_pUnityWebRequest.Send();

        // Replaces the loading text with the end message whether or not m_isShowLoading was set.
        // DesposeWebRequest closes this panel afterwards except after a successful explore/start.
        OpenLoadingPanel(LanguageManager.GetInst().GetText("REQUESTING") + "\n" + m_pNowRequestData.m_strApi + "\n" + LanguageManager.GetInst().GetText("WEB_REQUEST_END"));


        //response
        if (m_pNowRequestData.m_strApi.Equals("downAssetBundle") == true)
        {
            // This branch checks neither the status nor the error. GetContent takes the bundle
            // from the download handler, and all of its assets are passed to CsvManager.
            UnityEngine.AssetBundle t_assetBundle = DownloadHandlerAssetBundle.GetContent(m_pNowRequestData.m_pUnityWebRequest);
            CsvManager.GetInst().m_pCsvs = t_assetBundle.LoadAllAssets();
            CsvManager.GetInst().CsvFileRead();
            // Unload(true) also destroys the loaded asset objects, so CsvFileRead must be done
            // with m_pCsvs before this line.
            t_assetBundle.Unload(true);

            // Only the login scene's request component is notified; in other scenes the CSV data
            // is loaded with no callback. GameObject.Find returns null when no SceneController
            // exists, and the next line would then throw.
            GameObject t_goSceneController = GameObject.Find("SceneController");
            if (t_goSceneController.GetComponent<LoginScene_WebRequest>() != null)
            {
                t_goSceneController.GetComponent<LoginScene_WebRequest>().DownAssetBundleComplete();
            }
        }
        else if (m_pNowRequestData.m_pUnityWebRequest.responseCode == 200L)
        {
            // Status 200 does not yet mean success: WebRequestSuccess still checks the transport
            // error and the server's "err" field.
            WebRequestSuccess();
        }
        else
        {
            string strStatus = m_pNowRequestData.m_pUnityWebRequest.responseCode.ToString();
            SubUtill.ShowLog("Web Server status error : " + m_pNowRequestData.m_strApi + "\n" + strStatus);
            // A failed country lookup still reports success, so the login flow continues without
            // nation data being parsed.
            if (m_pNowRequestData.m_strApi.Equals("getCountryCode") == true)
            {
                SuccessWebRequestData();
            }
            else
            {
                // Other APIs show a plain OK panel with the status code and receive no per-API
                // failure callback.
                OpenOkPanel("Web server status error : " + m_pNowRequestData.m_strApi + "\n" + strStatus, UI_Ok.State.Normal);
            }
        }


        // Runs after every outcome above, the asset bundle branch included, so each request that
        // reaches the end of the coroutine is disposed and the busy flag is cleared.
        DesposeWebRequest();

        // Each finished request starts the next one, so entries enqueued during a send are
        // processed in order without a caller starting them.
        if (m_qWebRequestsDataList.Count != 0)
        {
            RemainWebRequest();
        }
    }

    /// <summary>
    /// Handles an HTTP 200 reply. A transport error shows an OK panel and ends there. Otherwise the
    /// body is decoded, as plain text for the country lookup or as hex plus decryption for the game
    /// server, and passed to WebParsingForJson.
    /// </summary>
    private void WebRequestSuccess()
    {
        if (m_pNowRequestData.m_pUnityWebRequest.error != null)
        {
            string strError = m_pNowRequestData.m_pUnityWebRequest.error;
            SubUtill.ShowLog("Web Server Error : " + m_pNowRequestData.m_strApi + "\n" + strError);
            OpenOkPanel("Web server error : " + m_pNowRequestData.m_strApi + "\n" + strError, UI_Ok.State.Normal);
        }
        else
        {
            if (m_pNowRequestData.m_strApi.Equals("getCountryCode") == true)
            {
                WebParsingForJson(m_pNowRequestData.m_pUnityWebRequest.downloadHandler.text);
            }
            else
            {
                // Each pair of hex characters becomes one byte, and Convert.ToByte with base 16
                // accepts both letter cases. Example: "0aff" has length 4, giving a 2-byte array
                // with data[0] = 10 and data[1] = 255. With an odd length, integer division drops
                // the last character.
                string t_strText = m_pNowRequestData.m_pUnityWebRequest.downloadHandler.text;
                byte[] data = new byte[t_strText.Length / 2];

                for (int i = 0; i < data.Length; i++)
                {
                    data[i] =
                        Convert.ToByte(t_strText.Substring(i * 2, 2), 16);
                }

                // SubUtill turns the bytes back into the JSON text that the parser reads next.
                WebParsingForJson(SubUtill.DecryptStringFromBytes(data));
            }
        }
    }

    /// <summary>
    /// Parses decoded JSON and splits the flow. A game-server reply is read as an envelope: an
    /// "err" object sends control to FailWebRequestData. Otherwise "ret" is stored and parsed, an
    /// optional "global" object updates shared state, and the scene is told of success. The cast
    /// assumes the top level is a JSON object.
    /// </summary>
    private void WebParsingForJson(string strJson)
    {
        SubUtill.ShowLog("Web Request Recv : " + m_pNowRequestData.m_strApi + "\n" + strJson);
        JsonTextParser t_parser = new JsonTextParser();
        JsonObjectCollection t_jsonData = (JsonObjectCollection)t_parser.Parse(strJson);

        // The country lookup reply has no envelope, so the whole object is parsed, and success is
        // signalled even when parsing yields null.
        if (m_pNowRequestData.m_strApi.Equals("getCountryCode") == true)
        {
            if (t_jsonData != null)
            {
                ParseWebRequestData(t_jsonData);
            }

            SuccessWebRequestData();
        }
        else
        {
            if (t_jsonData != null)
            {
                if (t_jsonData["err"] != null)
                {
                    // The err object must carry a numeric "type", because FailWebRequestData reads
                    // it with int.Parse.
                    FailWebRequestData((JsonObjectCollection)t_jsonData["err"]);
                }
                else
                {
                    // Stored on the request before parsing, so success callbacks such as
                    // explore/exit, findAccount and autoExplore/check can read response fields.
                    m_pNowRequestData.m_pRecvData = (JsonObjectCollection)t_jsonData["ret"];
                    ParseWebRequestData(m_pNowRequestData.m_pRecvData);

                    // Global data is applied after the per-API parse and before the success
                    // callback, so callbacks see updated currencies and flags.
                    if (t_jsonData["global"] != null)
                    {
                        ParseGlobalData((JsonObjectCollection)t_jsonData["global"]);
                    }
                    
                    SuccessWebRequestData();
                }
            }
            else
            {
                // A null parse result ends with a restart prompt, and no success or failure
                // handler runs for this request.
                OpenOkPanel(LanguageManager.GetInst().GetText("RECV_DATA_NULL") + "\n" + m_pNowRequestData.m_strApi, UI_Ok.State.ReStart);
            }
        }
    }

    /// <summary>
    /// Applies the shared "global" part of a reply to player, storage, mission, inventory and buff
    /// managers. Each field is optional and is applied only when its key is present. Values are
    /// read through GetValue().ToString() and parsed, so they must format as plain integers or as
    /// boolean text.
    /// </summary>
    void ParseGlobalData(JsonObjectCollection data)
    {
        if (data["postCnt"] != null)
        {
            // The storage count is always stored, but the display refresh happens only when the
            // lobby controller is on SceneController.
            StorageManager.GetInst().m_iNowStorageCount = int.Parse(data["postCnt"].GetValue().ToString());

            if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
            {
                GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().StorageCountUpdate();
            }
        }

        if (data["isMatchAllow"] != null)
        {
            // Here isMatchAllow is parsed as boolean text, while the copy under onUser is compared
            // as an integer with 1. Both can only switch matching and its alarm on, never off.
            bool t_isPvPMatching = bool.Parse(data["isMatchAllow"].GetValue().ToString());
            if (t_isPvPMatching == true && PlayerManager.GetInst().m_isPvPMatch == false)
            {
                PlayerManager.GetInst().m_isPvPMatch = true;
                PlayerManager.GetInst().m_isPvPMatchAlram = true;
            }
        }

        // Only the presence of this key matters; its value is never read.
        if (data["onProcDailyRewardDay"] != null)
        {
            PlayerManager.GetInst().m_isGetDailyReward = true;
        }

        if (data["onUser"] != null)
        {
            JsonObjectCollection user = (JsonObjectCollection)data["onUser"];
            
            //goods refresh
            if (user["gold"] != null && m_pNowRequestData.m_strApi.Equals("lobby/rewardAd") == false && m_pNowRequestData.m_strApi.Equals("lobby/buyMarketSale") == false && m_pNowRequestData.m_strApi.Equals("post/reward") == false && m_pNowRequestData.m_strApi.Equals("occupation/captureEnd") == false && m_pNowRequestData.m_strApi.Equals("pvp/getWeeklyRank") == false && m_pNowRequestData.m_strApi.Equals("lobby/rewardBanish") == false && m_pNowRequestData.m_strApi.Equals("lobby/rewardTutorial") == false && m_pNowRequestData.m_strApi.Equals("lobby/rewardChallenge") == false)
            {
                // Gold from onUser is skipped for the eight APIs named in the condition above. For
                // every other API, the server value replaces the local gold.
                int t_iGold = int.Parse(user["gold"].GetValue().ToString());

                // The difference is taken before SetGold, while GetGold still returns the old
                // amount. Example: local 500 and server 1700 give 1200, which reaches the
                // achievement threshold and is reported to the leaderboard. A server value below
                // the local one reports a negative score.
                if (m_pNowRequestData.m_strApi.Equals("shelterFloor/procProduction") == true)
                {
                    //업적(1천 골드 생산)
                    int t_iDiffGold = t_iGold - PlayerManager.GetInst().GetGold();
                    if (t_iDiffGold >= 1000)
                    {
                        SocialManager.GetInst().ReportProgress("Achievement_1", 100f, null);
                    }

                    //리더보드(생산량 누적)
                    SocialManager.GetInst().ReportScore(t_iDiffGold, "Leaderboard_1", null);
                }

                if (m_pNowRequestData.m_strApi.Equals("lobby/rewardRandomEvent") == true)
                {//돌발 이벤트에서 골드 받으면 UI갱신용 추가
                    // Uses the same before-update difference. Example: local 300 and server 450
                    // store 150 for the random event display.
                    PlayerManager.GetInst().m_iRandomEventGold = t_iGold - PlayerManager.GetInst().GetGold();
                }

                if (m_pNowRequestData.m_strApi.Equals("pvp/getWeeklyRank") == false)
                {
                    PlayerManager.GetInst().SetGold(int.Parse(user["gold"].GetValue().ToString()));
                }

                // Compared after the update: when gold is below the LIMITED_GOLD constant, the
                // GOLD_LIMITED preference is reset to 0. The constant is stored as text and parsed
                // on each check.
                if (PlayerManager.GetInst().GetGold() < int.Parse(GlobalManager.GetInst().GetConstValue("LIMITED_GOLD")))
                {
                    PlayerPrefs.SetInt("GOLD_LIMITED", 0);
                }
            }

            // Ruby uses the same eight-API exclusion as gold, so the two conditions have to be
            // edited together.
            if (user["ruby"] != null && m_pNowRequestData.m_strApi.Equals("lobby/rewardAd") == false && m_pNowRequestData.m_strApi.Equals("lobby/buyMarketSale") == false && m_pNowRequestData.m_strApi.Equals("post/reward") == false && m_pNowRequestData.m_strApi.Equals("occupation/captureEnd") == false && m_pNowRequestData.m_strApi.Equals("pvp/getWeeklyRank") == false && m_pNowRequestData.m_strApi.Equals("lobby/rewardBanish") == false && m_pNowRequestData.m_strApi.Equals("lobby/rewardTutorial") == false && m_pNowRequestData.m_strApi.Equals("lobby/rewardChallenge") == false)
            {
                //refresh other goods
                PlayerManager.GetInst().SetRuby(int.Parse(user["ruby"].GetValue().ToString()));
            }

            // Fuel has no exclusion list and is applied for any API whose reply carries it.
            if (user["fuel"] != null)
            {
                PlayerManager.GetInst().SetFuel(int.Parse(user["fuel"].GetValue().ToString()));
            }

            if (user["lastProductTs"] != null)
            {
                // The notification delay is computed from m_iCreateGoldCount as it stands now.
                // productCnt from this same reply is applied further down, so the delay is based
                // on the previous count.
                long t_iCrateGoldDelay = RoomManager.GetInst().GetCreateGoldTime(PlayerManager.GetInst().m_iCreateGoldCount);
                LocalPushManager.Instance.SetNotification(LocalPushManager.NotificationType.CreateGold, "Underworld", LanguageManager.GetInst().GetText("PUSH_CREATE_GOLD"), t_iCrateGoldDelay);

                // The last production timestamp is stored only after the notification is
                // scheduled; the delay calculation does not read it.
                PlayerManager.GetInst().m_iLastCreateTime = int.Parse(user["lastProductTs"].GetValue().ToString());
            }

            if (user["lastRefreshMissionTs"] != null)
            {
                MissionManager.GetInst().m_iLastFreeMissionChangeTs = int.Parse(user["lastRefreshMissionTs"].GetValue().ToString());
            }

            // productCnt is checked against 100000 before being stored. The achievement is
            // reported on every reply whose count is at or above that value, not only when the
            // count first crosses it.
            if (user["productCnt"] != null)
            {
                //업적(재료물건 누적 10만)
                if (int.Parse(user["productCnt"].GetValue().ToString()) >= 100000)
                {
                    SocialManager.GetInst().ReportProgress("Achievement_2", 100f, null);
                }
                
                PlayerManager.GetInst().m_iCreateGoldCount = int.Parse(user["productCnt"].GetValue().ToString());
            }

            if (user["countryCode"] != null)
            {
                PlayerManager.GetInst().m_iNationCode = int.Parse(user["countryCode"].GetValue().ToString());
            }

            if (user["inventoryLevel"] != null)
            {
                InventoryManager.GetInst().m_iNowInventoryLevel = int.Parse(user["inventoryLevel"].GetValue().ToString());
            }

            if (user["pvpWinCnt"] != null)
            {
                PlayerManager.GetInst().m_iPvPWin = int.Parse(user["pvpWinCnt"].GetValue().ToString());
            }

            if (user["pvpLoseCnt"] != null)
            {
                PlayerManager.GetInst().m_iPvPLose = int.Parse(user["pvpLoseCnt"].GetValue().ToString());
            }

            if (user["bp"] != null)
            {
                // The BP value is reported to the leaderboard on every reply that carries it,
                // whether it rose or fell.
                PlayerManager.GetInst().m_iPvPBP = int.Parse(user["bp"].GetValue().ToString());

                //리더보드(bp 최상값)
                SocialManager.GetInst().ReportScore(PlayerManager.GetInst().m_iPvPBP, "Leaderboard_2", null);
            }

            if (user["isSkipAdMovie"] != null)
            {
                // bool.Parse accepts "True" or "False" in any letter case, so the JSON value must
                // render as one of those.
                PlayerManager.GetInst().m_isSkipAdVideo = bool.Parse(user["isSkipAdMovie"].GetValue().ToString());
            }

            if (user["expireProtectTs"] != null)
            {
                PlayerManager.GetInst().m_iProtectTime = int.Parse(user["expireProtectTs"].GetValue().ToString());
            }

            if (user["missionClearCnt"] != null)
            {
                PlayerManager.GetInst().m_iMissionClearCnt = int.Parse(user["missionClearCnt"].GetValue().ToString());
            }

            if (user["tutorialProcType"] != null)
            {
                // Any non-zero value counts as cleared; only 0 means the tutorial is not cleared.
                PlayerManager.GetInst().m_isClearTutorial =  int.Parse(user["tutorialProcType"].GetValue().ToString()) == 0 ? false : true;
            }

            if (user["shelterUpgradeCnt"] != null)
            {
                PlayerManager.GetInst().m_iShelterUpgradeCnt = int.Parse(user["shelterUpgradeCnt"].GetValue().ToString());
            }

            if(user["lastProcDailyRewardDay"] != null)
            {
                PlayerManager.GetInst().m_iLastDailyRewardDay = int.Parse(user["lastProcDailyRewardDay"].GetValue().ToString());
            }

            if (user["lastLobbyRandomAdTs"] != null)
            {
                PlayerManager.GetInst().m_iLastLobbyRandomAdBoxTs = int.Parse(user["lastLobbyRandomAdTs"].GetValue().ToString());
            }

            // Consulted only while matching is still off. A value of 1 turns matching and its
            // alarm on; any other integer leaves them unchanged.
            if (user["isMatchAllow"] != null && PlayerManager.GetInst().m_isPvPMatch == false)
            {
                bool t_isPvPMatching = (int.Parse(user["isMatchAllow"].GetValue().ToString()) == 1 ? true : false);
                if (t_isPvPMatching == true)
                {
                    PlayerManager.GetInst().m_isPvPMatch = true;
                    PlayerManager.GetInst().m_isPvPMatchAlram = true;
                }
            }

            if (user["banishPoint"] != null)
            {
                PlayerManager.GetInst().SetBanishPoint(int.Parse(user["banishPoint"].GetValue().ToString()));
            }

            if (user["prepareBuffCntPerId"] != null)
            {
                // Prepared buffs are rebuilt from scratch: the existing ones are cleared whether
                // the value is null or an object, and only an object is parsed back in. The cast
                // assumes a non-null value is a JSON object.
                if (user["prepareBuffCntPerId"].GetValue() == null)
                {
                    BuffManager.GetInst().ParsePrepareBuffClear();
                }
                else
                {
                    BuffManager.GetInst().ParsePrepareBuffClear();
                    BuffManager.GetInst().ParsePrepareBuff((JsonObjectCollection)user["prepareBuffCntPerId"]);
                }
            }

            if (user["tutorialDepth"] != null)
            {
                // Applied before tutorialReward below, so when both arrive in one reply the
                // analytics step uses this new depth.
                PlayerManager.GetInst().m_iGuideStep = int.Parse(user["tutorialDepth"].GetValue().ToString());
                if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
                {
                    GameObject.Find("SceneController").GetComponent<LobbyScene_Alarm>().GuideStepClearCheck();
                }
            }

            if (user["tutorialReward"] != null)
            {
                // A non-zero value marks the guide reward as cleared.
                PlayerManager.GetInst().m_isGuideClear = int.Parse(user["tutorialReward"].GetValue().ToString()) == 0 ? false : true;

                if (PlayerManager.GetInst().m_isGuideClear == true)//클리어한 경우에만 데이터 전송
                {
                    // Maps guide steps 1 through 9 to their analytics events; any other step sends
                    // nothing. This runs on every reply that carries a non-zero tutorialReward.
                    if (PlayerManager.GetInst().m_iGuideStep == 1)
                    {
                        AnalyticsManager.GetInst().FirstSurvivalGuide1();
                    }
                    else if (PlayerManager.GetInst().m_iGuideStep == 2)
                    {
                        AnalyticsManager.GetInst().FirstSurvivalGuide2();
                    }
                    else if (PlayerManager.GetInst().m_iGuideStep == 3)
                    {
                        AnalyticsManager.GetInst().FirstSurvivalGuide3();
                    }
                    else if (PlayerManager.GetInst().m_iGuideStep == 4)
                    {
                        AnalyticsManager.GetInst().FirstSurvivalGuide4();
                    }
                    else if (PlayerManager.GetInst().m_iGuideStep == 5)
                    {
                        AnalyticsManager.GetInst().FirstSurvivalGuide5();
                    }
                    else if (PlayerManager.GetInst().m_iGuideStep == 6)
                    {
                        AnalyticsManager.GetInst().FirstSurvivalGuide6();
                    }
                    else if (PlayerManager.GetInst().m_iGuideStep == 7)
                    {
                        AnalyticsManager.GetInst().FirstSurvivalGuide7();
                    }
                    else if (PlayerManager.GetInst().m_iGuideStep == 8)
                    {
                        AnalyticsManager.GetInst().FirstSurvivalGuide8();
                    }
                    else if (PlayerManager.GetInst().m_iGuideStep == 9)
                    {
                        AnalyticsManager.GetInst().FirstSurvivalGuide9();
                    }
                }

                // Repeats the alarm refresh done after tutorialDepth, so a reply carrying both
                // keys refreshes twice.
                if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
                {
                    GameObject.Find("SceneController").GetComponent<LobbyScene_Alarm>().GuideStepClearCheck();
                }
            }
        }
    }

    /// <summary>
    /// Feeds the "ret" object, or the whole reply for the country lookup, to the manager that owns
    /// each API's state. Some cases read only the response, some only the request payload m_dData,
    /// some both, and several are empty. API names with no case, such as shelterFloor/repairGateHp,
    /// lobby/refreshRandomAdTs and lobby/rewardAdPick, parse nothing but still reach their success
    /// callback.
    /// </summary>
    void ParseWebRequestData(JsonObjectCollection data)
    {
        switch (m_pNowRequestData.m_strApi)
        {
            case "login":
                // login and regist share one parser. login passes false and null, while regist
                // passes true and its own request payload.
                PlayerManager.GetInst().ParseLoginData(data, false, null);
                break;

            case "regist":
                PlayerManager.GetInst().ParseLoginData(data, true, m_pNowRequestData.m_dData);
                break;

            case "shelterFloor/unlock":
                RoomManager.GetInst().ParseUnlockFloorData(data);
                break;

            case "shelterFloor/upgrade":
                // Upgrade and exit parsers receive both the reply and the request payload, while
                // unlock and entry receive only the reply.
                RoomManager.GetInst().ParseUpgradeFloorData(data, m_pNowRequestData.m_dData);
                break;

            case "shelterFloor/entry":
                RoomManager.GetInst().ParseFloorSlotEntry(data);
                break;

            case "shelterFloor/exit":
                RoomManager.GetInst().ParseFloorSlotExit(data, m_pNowRequestData.m_dData);
                break;

            case "shelterFloor/procCure":
                // Cure, cure-and-exit, recipe setting and item creation each pair the reply with
                // the request payload, so the payload keys the lobby scene sent must still be in
                // m_dData here.
                CharacterManager.GetInst().ParseCureData(data, m_pNowRequestData.m_dData);
                break;

            case "shelterFloor/procCureOkAndExit":
                CharacterManager.GetInst().ParseCitizenChanageData(data, m_pNowRequestData.m_dData);
                break;
                
            case "shelterFloor/procFactorySetItemRecipe":
                CharacterManager.GetInst().ParseProductItemStart(data, m_pNowRequestData.m_dData);
                break;

            case "shelterFloor/procFactoryCreateItem":
                InventoryManager.GetInst().ParseProductItem(data, m_pNowRequestData.m_dData);
                break;
                
            case "shelterFloor/procProduction":
                // Parses nothing from the reply. Gold for this API arrives through onUser in
                // ParseGlobalData, which runs after this switch.
                RoomManager.GetInst().ParseProcProduction();
                break;

            case "explore/unlockMap":
                // The map unlock is applied from the request payload alone.
                MapManager.GetInst().ParseUnlockMapData(m_pNowRequestData.m_dData);
                break;

            case "explore/start":
                CharacterManager.GetInst().ParseExploreStart(data, m_pNowRequestData.m_dData);
                break;

            // Empty cases parse nothing, but the success callback for the API still runs.
            case "explore/resurrection":
                break;

            case "explore/exit":
                // When the reply carries isDropout, the exit data is not parsed.
                // SuccessWebRequestData passes the same flag to the play scene.
                if (data["isDropout"] == null)
                {
                    CharacterManager.GetInst().ParseExploreExit(data, m_pNowRequestData.m_dData);
                }
                break;

            case "character/reportExplore":
                CharacterManager.GetInst().ParseReportExploreData(data, m_pNowRequestData.m_dData);
                break;

            case "character/remove":
                CharacterManager.GetInst().ParseRemoveCharacterData(data, m_pNowRequestData.m_dData);
                break;

            case "character/convertInside":
                // The inside conversion is applied from the payload alone, without reading the
                // reply.
                CharacterManager.GetInst().ParseConvertInside(m_pNowRequestData.m_dData);
                break;

            case "character/equipItem":
                CharacterManager.GetInst().ParseEquipItem(data, m_pNowRequestData.m_dData);
                break;

            case "item/sells":
                // The presence of "characterSrl" in the payload decides whether the sold items
                // belong to a character or to the inventory. The same key selects the completion
                // callback in SuccessWebRequestData.
                if (m_pNowRequestData.m_dData.ContainsKey("characterSrl") == true)
                {
                    CharacterManager.GetInst().ParseSellsHaveItem(m_pNowRequestData.m_dData);
                }
                else
                {
                    InventoryManager.GetInst().ParseSellsItem(m_pNowRequestData.m_dData);
                }
                break;

            case "lobby/createFuels":
                // Same characterSrl split for fuel conversion. Unlike item/sells, a single
                // completion callback covers both branches.
                if (m_pNowRequestData.m_dData.ContainsKey("characterSrl") == true)
                {
                    CharacterManager.GetInst().ParseFuelsHaveItem(m_pNowRequestData.m_dData);
                }
                else
                {
                    InventoryManager.GetInst().ParseFuelItems(m_pNowRequestData.m_dData);
                }
                break;

            case "item/decompose":
                InventoryManager.GetInst().ParseDecomposeItem(data, m_pNowRequestData.m_dData);
                break;

            case "character/desireSets":
                CharacterManager.GetInst().ParseCharacterDesire(data);
                break;

            case "post/gets":
                // Mailbox listing parses the reply, while removal parses nothing from it and
                // reward parsing also takes the payload.
                StorageManager.GetInst().ParseGetStorageData(data );
                break;

            case "post/removes":
                StorageManager.GetInst().ParseDeleteStorageData();
                break;

            case "post/reward":
                StorageManager.GetInst().ParseRewardStorageData(data, m_pNowRequestData.m_dData);
                break;

            case "pvp/match":
                // PvP parse results are stored in PvPManager before the PvPController callbacks in
                // SuccessWebRequestData run.
                PvPManager.GetInst().ParsePvPMatchingData(data);
                break;

            case "pvp/battleStart":
                PvPManager.GetInst().ParsePvPAttackData(data);
                break;

            case "pvp/battleEnd":
                PvPManager.GetInst().ParsePvPBattleEnd(data, true);
                break;

            case "lobby/rewardAd":
                // rewardAd, rewardBanish and rewardChallenge hand the "rewards" array to
                // RewardManager; the cast requires that key to hold a JSON array.
                RewardManager.GetInst().ParseRewardData((JsonArrayCollection)data["rewards"]);
                break;

            case "getCountryCode":
                // Receives the whole lookup object rather than an envelope's "ret".
                PlayerManager.GetInst().ParseNationData(data);
                break;

            case "user/updateCountryCode":
                break;

            case "lobby/upgradeInventory":
                break;

            case "lobby/rewardRandomEvent":
                CharacterManager.GetInst().ParseRandomEvent(data, m_pNowRequestData.m_dData);
                break;

            case "lobby/buyMarketSale":
                RewardManager.GetInst().ParseRewardData((JsonArrayCollection)data["rewards"]);
                // The purchase id is parsed from the payload's "id". The gold-limit reset is done
                // here because ParseGlobalData skips its own gold update and limit check for this
                // API.
                MarketManager.GetInst().ParseMarketBuy(data, int.Parse(m_pNowRequestData.m_dData["id"].ToString()));
                if (PlayerManager.GetInst().GetGold() < int.Parse(GlobalManager.GetInst().GetConstValue("LIMITED_GOLD")))
                {
                    PlayerPrefs.SetInt("GOLD_LIMITED", 0);
                }
                break;

            case "character/cureRp":
                // RP cure, mission change and mission update are applied from the payload alone.
                CharacterManager.GetInst().ParseCureRpData(m_pNowRequestData.m_dData);
                break;

            case "user/dropout":
                break;

            case "mission/change":
                MissionManager.GetInst().ParseMissionChangeData(m_pNowRequestData.m_dData);
                break;

            case "mission/updates":
                MissionManager.GetInst().ParseMissionUpdateData(m_pNowRequestData.m_dData);
                break;

            case "user/updateTutorialProcType":
                break;

            case "getClientSync":
                PlayerManager.GetInst().ParseAssetBundleVer(data);
                break;

            case "character/updateName":
                CharacterManager.GetInst().ParseChangeName(m_pNowRequestData.m_dData);
                break;

            case "character/desireReset":
                CharacterManager.GetInst().ParseDesireReset(m_pNowRequestData.m_dData);
                break;

            case "event/promoUwOpenWithChemi":
                break;

            case "user/getNameByChannel":
                // The reply must contain "userName", because it is read without a null check.
                PlayerManager.GetInst().m_strTempNickName = data["userName"].GetValue().ToString();
                break;

            case "user/updateChannel":
                PlayerManager.GetInst().ParseUpdateChannel(m_pNowRequestData.m_dData);
                break;

            case "shelterFloor/procExpUp":
                CharacterManager.GetInst().ParseUpdateExp(data, m_pNowRequestData.m_dData);
                break;

            case "character/cureAllRp":
                CharacterManager.GetInst().ParseAllCureRpData();
                break;

            case "occupation/captureStart":
                InvasionManager.GetInst().ParseOccupationStartData();
                break;

            case "occupation/captureEnd":
                InvasionManager.GetInst().ParseOccupationEndData(data, m_pNowRequestData.m_dData);
                break;

            case "character/lvUpByGold":
                CharacterManager.GetInst().ParseGoldLevelUpData(data, m_pNowRequestData.m_dData);
                break;

            case "pvp/getWeeklyRank":
                PvPManager.GetInst().ParsePvPRankData(data);
                break;

            case "user/setIdPw":
                break;

            case "user/findAccount":
                break;

            case "user/changeAccount":
                break;

            case "lobby/rewardBanish":
                RewardManager.GetInst().ParseRewardData((JsonArrayCollection)data["rewards"]);
                break;

            case "autoExplore/start":
                // autoExplore/start and autoExplore/resurrection share one parser, return and
                // reExplore share another, and end and fastReturn share a third. Their success
                // callbacks are still distinct.
                MapManager.GetInst().ParseAutoExploreStartData(data, m_pNowRequestData.m_dData);
                break;

            case "autoExplore/check":
                // The check call uses the plural update parser, unlike return and reExplore.
                MapManager.GetInst().ParseAutoExploresUpdateData(data);
                break;

            case "autoExplore/return":
                MapManager.GetInst().ParseAutoExploreUpdateData(data);
                break;

            case "autoExplore/reExplore":
                MapManager.GetInst().ParseAutoExploreUpdateData(data);
                break;

            case "autoExplore/end":
                MapManager.GetInst().ParseAutoExploreEndData(m_pNowRequestData.m_dData);
                break;

            case "autoExplore/fastReturn":
                MapManager.GetInst().ParseAutoExploreEndData(m_pNowRequestData.m_dData);
                break;

            case "autoExplore/resurrection":
                MapManager.GetInst().ParseAutoExploreStartData(data, m_pNowRequestData.m_dData);
                break;

            case "autoExplore/giveup":
                MapManager.GetInst().ParseAutoExploreGiveupData(m_pNowRequestData.m_dData);
                break;

            case "lobby/rewardChallenge":
                RewardManager.GetInst().ParseRewardData((JsonArrayCollection)data["rewards"]);
                MapManager.GetInst().ParseChallengeReward(m_pNowRequestData.m_dData);
                break;

            case "lobby/rePayment":
                // Pending purchase records in InAppManager are cleared before the server's
                // repayment data is parsed.
                InAppManager.Instance.m_lBuyProductData.Clear();
                MarketManager.GetInst().ParseMarketRePayment(data);
                break;

            case "lobby/rewardTutorial":
                // Unlike the other reward cases, this one reads the singular "reward" key.
                RewardManager.GetInst().ParseRewardData((JsonArrayCollection)data["reward"]);
                break;
        }
    }

    /// <summary>
    /// Tells the active scene that an API finished. Each case calls the request component of its
    /// scene on SceneController only when that component is present, so a reply arriving after a
    /// scene change is dropped silently. Arguments come from the payload or the stored reply, and
    /// APIs with no case get no callback.
    /// </summary>
    void SuccessWebRequestData()
    {
        // GameObject.Find returns null when no object has this name, and the GetComponent calls
        // below would then throw. A SceneController must therefore exist whenever a reply with a
        // case here arrives.
        GameObject t_goSceneController = GameObject.Find("SceneController");

        switch (m_pNowRequestData.m_strApi)
        {
            case "login":
                if (t_goSceneController.GetComponent<LoginScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LoginScene_WebRequest>().LoginComplete();
                }
                break;

            case "regist":
                if (t_goSceneController.GetComponent<LoginScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LoginScene_WebRequest>().RegistComplete();
                }
                break;
                
            case "shelterFloor/unlock":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().UnlockFloorComplete(m_pNowRequestData.m_dData);
                }
                break;

            case "shelterFloor/upgrade":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().UpgradeFloorComplete(m_pNowRequestData.m_dData);
                }
                break;

            case "shelterFloor/entry":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    // The payload must contain "isSelectSlot". Its value goes through ToString and
                    // bool.Parse, so a C# bool or the text "true"/"false" works, while a number
                    // would throw.
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().RoomSlotEntryComplete(bool.Parse(m_pNowRequestData.m_dData["isSelectSlot"].ToString()));
                }
                break;

            case "shelterFloor/exit":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    // "isDirect" is read the same way for exit, cure and cure-and-exit, so each of
                    // those payloads must carry it.
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().RoomSlotExitComplete(bool.Parse(m_pNowRequestData.m_dData["isDirect"].ToString()));
                }
                break;

            case "shelterFloor/procCure":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().CureMutationComplete(bool.Parse(m_pNowRequestData.m_dData["isDirect"].ToString()));
                }
                break;

            case "shelterFloor/procCureOkAndExit":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().ChangeMutationComplete(bool.Parse(m_pNowRequestData.m_dData["isDirect"].ToString()));
                }
                break;

            case "shelterFloor/procFactorySetItemRecipe":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().ProductItemStartComplete();
                }
                break;

            case "shelterFloor/procFactoryCreateItem":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    // "itemRecipeId" must be in the payload and must format as an integer.
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().ProductItemComplete(int.Parse(m_pNowRequestData.m_dData["itemRecipeId"].ToString()));
                }
                break;

            case "shelterFloor/procProduction":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().CreateGoldComplete();
                }
                break;

            case "explore/start":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().ExploreStartComplete();
                }
                break;

            case "explore/exit":
                if (t_goSceneController.GetComponent<PlayScene_WebRequest>() != null)
                {
                    // The presence of isDropout in the stored reply picks the exit variant.
                    // m_pRecvData is set here because this callback follows a reply without "err".
                    t_goSceneController.GetComponent<PlayScene_WebRequest>().ExploreExitComplete(m_pNowRequestData.m_pRecvData["isDropout"] == null ? false : true);
                }
                break;

            case "explore/resurrection":
                if (t_goSceneController.GetComponent<PlayScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<PlayScene_WebRequest>().ExploreResurrectionComplete();
                }
                break;

            case "explore/unlockMap":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().UnlockMapComplete(m_pNowRequestData.m_dData);
                }
                break;

            case "character/reportExplore":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().ExploreReturnComplete(m_pNowRequestData.m_dData);
                }
                break;

            case "character/remove":
                // Dispatches on the payload's "type" compared against REMOVE_TYPE values,
                // reparsing the value for each comparison. A type matching none of the six gets no
                // callback.
                if (int.Parse(m_pNowRequestData.m_dData["type"].ToString()) == (int)Constants.REMOVE_TYPE.REMOVE_BY_CITIZEN_INSIDE)
                {
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().RemoveInsideCitizenListComplete(m_pNowRequestData.m_dData);
                    }
                }
                else if (int.Parse(m_pNowRequestData.m_dData["type"].ToString()) == (int)Constants.REMOVE_TYPE.REMOVE_BY_CITIZEN_WAIT)
                {
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().RemoveWaitCitizenListComplete(m_pNowRequestData.m_dData);
                    }
                }
                else if (int.Parse(m_pNowRequestData.m_dData["type"].ToString()) == (int)Constants.REMOVE_TYPE.REMOVE_BY_MUTATION_WAIT)
                {
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().RemoveWaitMutationListComplete(m_pNowRequestData.m_dData);
                    }
                }
                else if (int.Parse(m_pNowRequestData.m_dData["type"].ToString()) == (int)Constants.REMOVE_TYPE.REMOVE_BY_MUTATION_CURE)
                {
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().RemoveRescueMutationComplete();
                    }
                }
                else if (int.Parse(m_pNowRequestData.m_dData["type"].ToString()) == (int)Constants.REMOVE_TYPE.REMOVE_BY_CITIZEN)
                {
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().RemoveInsideCitizenInfoComplete(m_pNowRequestData.m_dData);
                    }
                }
                else if (int.Parse(m_pNowRequestData.m_dData["type"].ToString()) == (int)Constants.REMOVE_TYPE.REMOVE_BY_MUTATION)
                {
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().RemoveChangeCitizenInfoComplete();
                    }
                }
                break;

            case "character/convertInside":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().CitizenConvertInsideComplete(m_pNowRequestData.m_dData);
                }
                break;

            case "character/equipItem":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().EquipItemComplete();
                }
                break;

            case "item/sells":
                if (m_pNowRequestData.m_dData.ContainsKey("characterSrl") == true)
                {
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        // The "items" payload entry must be a List<object>, or the cast throws;
                        // the same holds for the inventory branch.
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().CharacterSellsItemComplete((List<object>)m_pNowRequestData.m_dData["items"]);
                    }
                }
                else
                {
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().InventorySellsItemComplete((List<object>)m_pNowRequestData.m_dData["items"]);
                    }
                }
                break;

            case "lobby/createFuels":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().FuelItemsComplete();
                }
                break;

            case "item/decompose":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().DecomposeItemComplete();
                }
                break;

            case "post/gets":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().StorageGetComplete();
                }
                break;

            case "post/reward":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().StorageRewardComplete(m_pNowRequestData.m_dData);
                }
                break;

            case "post/removes":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().StorageDeleteComplete();
                }
                break;

            case "pvp/match":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    // PvP cases only check that the lobby request component exists, then forward
                    // to the component on the separate PvPController object, which must also
                    // exist.
                    GameObject.Find("PvPController").GetComponent<LobbyScene_PvPControl>().PvPMatchingComplete();
                }
                break;

            case "pvp/battleStart":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    GameObject.Find("PvPController").GetComponent<LobbyScene_PvPControl>().PvPAttackComplete();
                }
                break;

            case "pvp/battleEnd":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    // m_isWin is read after ParsePvPBattleEnd has run for this reply.
                    GameObject.Find("PvPController").GetComponent<LobbyScene_PvPControl>().PvPBattleEndComplete(PvPManager.GetInst().m_isWin);
                }
                break;

            case "lobby/rewardAd":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    // "adType" must be present in the payload and must format as an integer.
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().RewardAdExploreEndComplete(int.Parse(m_pNowRequestData.m_dData["adType"].ToString()));
                }
                break;

            case "mission/change":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().MissionChangeComplete();
                }
                break;

            case "mission/updates":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().MissionCompleteComplete(m_pNowRequestData.m_dData);
                }
                break;

            case "getCountryCode":
                // Also reached after a failed or non-200 lookup, so GetNationCodeComplete runs
                // even without nation data.
                if (t_goSceneController.GetComponent<LoginScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LoginScene_WebRequest>().GetNationCodeComplete();
                }
                break;

            case "user/updateCountryCode":
                // The country code update can finish in the login or the lobby scene; the login
                // component is tried first.
                if (t_goSceneController.GetComponent<LoginScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LoginScene_WebRequest>().SetNationCodeComplete();
                }
                else if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().SetNationCodeComplete();
                }
                break;

            case "lobby/upgradeInventory":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().InventoryLevelUpComlete();
                }
                break;

            case "lobby/rewardRandomEvent":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().RandomEventComplete();
                }
                break;

            case "shelterFloor/repairGateHp":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().RepairGateHpComplete();
                }
                break;

            case "lobby/buyMarketSale":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    // Purchases complete in the lobby or the play scene. The play variant receives
                    // the id and whether the payload carries "inAppPaidObj".
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().MarketBuyComplete(m_pNowRequestData.m_dData);
                }
                else if (t_goSceneController.GetComponent<PlayScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<PlayScene_WebRequest>().MarketBuyComplete(int.Parse(m_pNowRequestData.m_dData["id"].ToString()), m_pNowRequestData.m_dData.ContainsKey("inAppPaidObj"));
                }
                break;

            case "character/cureRp":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().RpCureComplete(m_pNowRequestData.m_dData);
                }
                break;

            case "user/dropout":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().DropOutComplete();
                }
                break;

            case "user/updateTutorialProcType":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    // The lobby callback needs "isOnGoing" in the payload as boolean text; the
                    // play scene's callback takes no argument.
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().ClearTutorialComplete(bool.Parse(m_pNowRequestData.m_dData["isOnGoing"].ToString()));
                }
                else if (t_goSceneController.GetComponent<PlayScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<PlayScene_WebRequest>().ClearTutorialComplete();
                }
                break;

            case "getClientSync":
                if (t_goSceneController.GetComponent<LoginScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LoginScene_WebRequest>().GetAssetBundleVerComplete();
                }
                break;

            case "character/updateName":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().ChangeCharacterNameComplete();
                }
                break;

            case "character/desireReset":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().DesireClearComplete();
                }
                break;

            case "event/promoUwOpenWithChemi":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().PromoWithChemiComplete();
                }
                break;

            case "user/getNameByChannel":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().GetUserComplete();
                }
                break;

            case "user/updateChannel":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().UpdateChannelComplete();
                }
                break;

            case "shelterFloor/procExpUp":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().UpdateExpComplete(m_pNowRequestData.m_dData);
                }
                break;

            case "lobby/refreshRandomAdTs":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().LobbyRandomAdReNewComplete();
                }
                break;

            case "character/cureAllRp":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().AllCitizenRpCureComplete(m_pNowRequestData.m_dData);
                }
                break;

            case "occupation/captureStart":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().InvasionStartComplete(m_pNowRequestData.m_dData);
                }
                break;

            case "occupation/captureEnd":
                if (t_goSceneController.GetComponent<InvasionScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<InvasionScene_WebRequest>().InvasionEndComplete();
                }
                break;

            case "character/lvUpByGold":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().GoldLevelUpComplete(m_pNowRequestData.m_dData);
                }
                break;

            case "pvp/getWeeklyRank":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().GetPvPRankComplete();
                }
                break;

            case "user/setIdPw":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().MappingRegistComplete();
                }
                break;

            case "user/findAccount":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    // findAccount passes both the stored reply and the payload, unlike most cases
                    // here.
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().MappingGetComplete(m_pNowRequestData.m_pRecvData, m_pNowRequestData.m_dData);
                }
                break;

            case "user/changeAccount":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().MappingLoginComplete();
                }
                break;

            case "lobby/rewardBanish":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().BanishPointGachaComplete();
                }
                break;

            case "autoExplore/start":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().AutoExploreStartComplete(m_pNowRequestData.m_dData);
                }
                break;

            case "autoExplore/check":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    // The check callback also receives the stored reply alongside the payload.
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().AutoExploreUpdateComplete(m_pNowRequestData.m_pRecvData, m_pNowRequestData.m_dData);
                }
                break;

            case "autoExplore/return":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().AutoExploreReturnStartComplete();
                }
                break;

            case "autoExplore/reExplore":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().AutoExploreReExploreComplete();
                }
                break;

            case "autoExplore/end":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().AutoExploreReturnEndComplete(m_pNowRequestData.m_dData);
                }
                break;

            case "autoExplore/fastReturn":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    // fastReturn has its own callback even though its parse step shares
                    // ParseAutoExploreEndData with autoExplore/end.
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().AutoExploreFastReturnEndComplete(m_pNowRequestData.m_dData);
                }
                break;

            case "autoExplore/resurrection":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().AutoExploreRevivalComplete();
                }
                break;

            case "autoExplore/giveup":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().AutoExploreGiveUpComplete(m_pNowRequestData.m_dData);
                }
                break;

            case "lobby/rewardChallenge":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().ChallengeRewardGetComplete();
                }
                break;

            case "lobby/rewardAdPick":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    // rewardAdPick has no parse case, so this callback is the only reaction to it.
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().AdRewardPrepareBuffComplete();
                }
                break;

            case "lobby/rePayment":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().RemainInAppProductGetComplete(m_pNowRequestData.m_dData);
                }
                break;

            case "lobby/rewardTutorial":
                if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                {
                    t_goSceneController.GetComponent<LobbyScene_WebRequest>().GetGuideMissionRewardComplete(m_pNowRequestData.m_dData);
                }
                break;
        }
    }

    /// <summary>
    /// Handles an "err" object from the server. Five error types get a generic localised OK panel
    /// whose state decides what happens next. Every other type goes as a raw code to the current
    /// scene's per-API failure handler, and APIs with no case ignore it.
    /// </summary>
    void FailWebRequestData(JsonObjectCollection data)
    {
        // "type" must be present and integer-formatted, because int.Parse throws otherwise.
        int t_iType = int.Parse(data["type"].GetValue().ToString());

        GameObject t_goSceneController = GameObject.Find("SceneController");

        if (t_iType == (int)Constants.WEB_SERVER_ERROR_TYPE.RESTART
            || t_iType == (int)Constants.WEB_SERVER_ERROR_TYPE.NORMAL
            || t_iType == (int)Constants.WEB_SERVER_ERROR_TYPE.GAME_EXIT
            || t_iType == (int)Constants.WEB_SERVER_ERROR_TYPE.UPDATE
            || t_iType == (int)Constants.WEB_SERVER_ERROR_TYPE.INVITE_CODE)
        {
            // explore/start keeps its loading panel through DesposeWebRequest when the HTTP call
            // succeeded, so this generic path closes it. The per-API branch leaves the panel to
            // ExploreStartFail.
            if (m_pNowRequestData.m_strApi.Equals("explore/start") == true)
            {
                CloseLoadingPanel();
            }

            // The text key is built from the numeric type. Example: type 2 looks up
            // "WEB_SERVER_ERROR_2". An optional "msg" from the server is appended on a new line.
            string t_str = LanguageManager.GetInst().GetText("WEB_SERVER_ERROR_" + t_iType);
            if (data["msg"] != null)
            {
                t_str += "\n" + data["msg"].GetValue().ToString();
            }

            if (t_iType == (int)Constants.WEB_SERVER_ERROR_TYPE.RESTART)//다시시작
            {
                OpenOkPanel(t_str, UI_Ok.State.ReStart);
            }
            else if (t_iType == (int)Constants.WEB_SERVER_ERROR_TYPE.NORMAL)//확인
            {
                OpenOkPanel(t_str, UI_Ok.State.Normal);
            }
            else if (t_iType == (int)Constants.WEB_SERVER_ERROR_TYPE.GAME_EXIT)//게임종료
            {
                OpenOkPanel(t_str, UI_Ok.State.GameExit);
            }
            else if (t_iType == (int)Constants.WEB_SERVER_ERROR_TYPE.UPDATE)//업데이트 링크 연결
            {
                OpenOkPanel(t_str, UI_Ok.State.Update);
            }
            else if (t_iType == (int)Constants.WEB_SERVER_ERROR_TYPE.INVITE_CODE)
            {
                OpenOkPanel(t_str, UI_Ok.State.ReStart);
            }
        }
        else
        {
            // Per-API handlers receive the raw type code, so each scene component decides what a
            // non-generic code means.
            switch (m_pNowRequestData.m_strApi)
            {
                case "login":
                    if (t_goSceneController.GetComponent<LoginScene_WebRequest>() != null)
                    {
                        // Login and registration failures go to the login scene component and are
                        // ignored in other scenes.
                        t_goSceneController.GetComponent<LoginScene_WebRequest>().LoginFail(t_iType);
                    }
                    break;

                case "regist":
                    if (t_goSceneController.GetComponent<LoginScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LoginScene_WebRequest>().RegistFail(t_iType);
                    }
                    break;

                case "shelterFloor/unlock":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().UnlockFloorFail(t_iType);
                    }
                    break;

                case "shelterFloor/upgrade":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().UpgradeFloorFail(t_iType);
                    }
                    break;

                case "shelterFloor/entry":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().RoomSlotEntryFail(t_iType);
                    }
                    break;

                case "shelterFloor/exit":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().RoomSlotExitFail(t_iType);
                    }
                    break;

                // The failure reaches ExploreStartFail with the loading panel still open, since
                // neither this method nor DesposeWebRequest closes it on this path.
                case "explore/start":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().ExploreStartFail(t_iType);
                    }
                    break;

                case "explore/exit":
                    if (t_goSceneController.GetComponent<PlayScene_WebRequest>() != null)
                    {
                        // Exit and resurrection failures for manual exploration are reported only
                        // to the play scene component.
                        t_goSceneController.GetComponent<PlayScene_WebRequest>().ExploreExitFail(t_iType);
                    }
                    break;

                case "shelterFloor/procCure":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().CureMutationFail(t_iType);
                    }
                    break;

                case "shelterFloor/procCureOkAndExit":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().ChangeMutationFail(t_iType);
                    }
                    break;

                case "shelterFloor/procFactorySetItemRecipe":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().ProductItemStartFail(t_iType);
                    }
                    break;

                case "shelterFloor/procFactoryCreateItem":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().ProductItemFail(t_iType);
                    }
                    break;

                case "shelterFloor/procProduction":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().CreateGoldFail(t_iType);
                    }
                    break;

                case "explore/resurrection":
                    if (t_goSceneController.GetComponent<PlayScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<PlayScene_WebRequest>().ExploreResurrectionFail(t_iType);
                    }
                    break;

                case "explore/unlockMap":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().UnlockMapFail(t_iType);
                    }
                    break;

                case "character/reportExplore":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().ExploreReturnFail(t_iType);
                    }
                    break;

                case "character/remove":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().RemoveCharacterFail(t_iType);
                    }
                    break;

                case "character/convertInside":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().CitizenConvertInsideFail(t_iType);
                    }
                    break;

                case "character/equipItem":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().EquipItemFail(t_iType);
                    }
                    break;

                case "item/sells":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().SellItemsFail(t_iType);
                    }
                    break;

                case "lobby/createFuels":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().FuelItemsFail(t_iType);
                    }
                    break;

                case "item/decompose":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().DecomposeItemFail(t_iType);
                    }
                    break;

                case "post/gets":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().StorageGetFail(t_iType);
                    }
                    break;

                case "post/reward":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().StorageRewardFail(t_iType);
                    }
                    break;

                case "post/removes":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().StorageDeleteFail(t_iType);
                    }
                    break;

                case "lobby/rewardAd":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().RewardAdFail(t_iType);
                    }
                    break;

                case "user/updateCountryCode":
                    if (t_goSceneController.GetComponent<LoginScene_WebRequest>() != null)
                    {
                        // As on success, the login component is tried before the lobby one.
                        t_goSceneController.GetComponent<LoginScene_WebRequest>().SetNationCodeFail(t_iType);
                    }
                    else if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().SetNationCodeFail(t_iType);
                    }
                    break;

                case "lobby/upgradeInventory":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().InventoryLevelUpFail(t_iType);
                    }
                    break;

                case "lobby/rewardRandomEvent":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().RandomEventFail(t_iType);
                    }
                    break;

                case "lobby/buyMarketSale":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        // Both scenes receive the failure code together with the original payload,
                        // so they can identify the failed purchase.
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().MarketBuyFail(t_iType, m_pNowRequestData.m_dData);
                    }
                    else if (t_goSceneController.GetComponent<PlayScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<PlayScene_WebRequest>().MarketBuyFail(t_iType, m_pNowRequestData.m_dData);
                    }
                    break;

                case "character/cureRp":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().RpCureFail(t_iType);
                    }
                    break;

                case "user/dropout":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().DropOutFail(t_iType);
                    }
                    break;

                case "mission/change":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().MissionChangeFail(t_iType);
                    }
                    break;

                case "mission/updates":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().MissionCompleteFail(t_iType);
                    }
                    break;

                case "user/updateTutorialProcType":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().ClearTutorialFail(t_iType);
                    }
                    else if (t_goSceneController.GetComponent<PlayScene_WebRequest>() != null)
                    {
                        // Tutorial failures go to the lobby component first and otherwise to the
                        // play component.
                        t_goSceneController.GetComponent<PlayScene_WebRequest>().ClearTutorialFail(t_iType);
                    }
                    break;

                case "getClientSync":
                    if (t_goSceneController.GetComponent<LoginScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LoginScene_WebRequest>().GetAssetBundleVerFail(t_iType);
                    }
                    break;

                case "character/updateName":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().ChangeCharacterNameFail(t_iType);
                    }
                    break;

                case "character/desireReset":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().DesireClearFail(t_iType);
                    }
                    break;

                case "event/promoUwOpenWithChemi":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().PromoWithChemiFail(t_iType);
                    }
                    break;

                case "user/getNameByChannel":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().GetUserFail(t_iType);
                    }
                    break;

                case "user/updateChannel":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().UpdateChannelFail(t_iType);
                    }
                    break;

                case "shelterFloor/procExpUp":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().UpdateExpFail(t_iType);
                    }
                    break;

                case "lobby/refreshRandomAdTs":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().LobbyRandomAdReNewFail(t_iType);
                    }
                    break;

                case "character/cureAllRp":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().AllCitizenRpCureFail(t_iType);
                    }
                    break;

                case "occupation/captureStart":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().InvasionStartFail(t_iType);
                    }
                    break;

                case "occupation/captureEnd":
                    if (t_goSceneController.GetComponent<InvasionScene_WebRequest>() != null)
                    {
                        // captureEnd failures are reported only in the invasion scene.
                        t_goSceneController.GetComponent<InvasionScene_WebRequest>().InvasionEndFail(t_iType);
                    }
                    break;

                case "character/lvUpByGold":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().GoldLevelUpFail(t_iType);
                    }
                    break;

                case "pvp/getWeeklyRank":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().GetPvPRankFail(t_iType);
                    }
                    break;

                case "user/setIdPw":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().MappingRegistFail(t_iType);
                    }
                    break;

                case "user/findAccount":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().MappingGetFail(t_iType);
                    }
                    break;

                case "user/changeAccount":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().MappingLoginFail(t_iType);
                    }
                    break;

                case "lobby/rewardBanish":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().BanishPointGachaFail(t_iType);
                    }
                    break;

                case "autoExplore/start":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().AutoExploreStartFail(t_iType);
                    }
                    break;

                case "autoExplore/check":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().AutoExploreUpdateFail(t_iType);
                    }
                    break;

                case "autoExplore/return":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().AutoExploreReturnStartFail(t_iType);
                    }
                    break;

                case "autoExplore/reExplore":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().AutoExploreReExploreFail(t_iType);
                    }
                    break;

                case "autoExplore/end":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().AutoExploreReturnEndFail(t_iType);
                    }
                    break;

                case "autoExplore/fastReturn":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().AutoExploreFastReturnEndFail(t_iType);
                    }
                    break;

                case "autoExplore/resurrection":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().AutoExploreRevivalFail(t_iType);
                    }
                    break;

                case "autoExplore/giveup":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().AutoExploreGiveUpFail(t_iType);
                    }
                    break;

                case "lobby/rewardChallenge":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().ChallengeRewardGetFail(t_iType);
                    }
                    break;

                case "lobby/rewardAdPick":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        // rewardAdPick still has a failure callback even though it has no parse
                        // case.
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().AdRewardPrepareBuffFail(t_iType);
                    }
                    break;

                case "lobby/rePayment":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().RemainInAppProductGetFail(t_iType);
                    }
                    break;

                case "lobby/rewardTutorial":
                    if (t_goSceneController.GetComponent<LobbyScene_WebRequest>() != null)
                    {
                        t_goSceneController.GetComponent<LobbyScene_WebRequest>().GetGuideMissionRewardFail(t_iType);
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// Routes to the first controller found on SceneController, checked in the order login, lobby,
    /// play, invasion; if none is present the message is dropped. GameObject.Find is repeated for
    /// each check, so a missing SceneController throws here.
    /// </summary>
    void OpenOkPanel(string str, UI_Ok.State state)
    {
        if (GameObject.Find("SceneController").GetComponent<LoginScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LoginScene_Controller>().OpenOkPanel(str, state);
        }
        else if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenOkPanel(str, state);
        }
        else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenOkPanel(str, state);
        }
        else if (GameObject.Find("SceneController").GetComponent<InvasionScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<InvasionScene_Controller>().OpenOkPanel(str, state);
        }
    }

    /// <summary>
    /// Same routing as OpenOkPanel. The login controller's overload takes no payload, so the data
    /// argument, such as the retry payload from Update, is used only by the other three scenes.
    /// </summary>
    void OpenOkCancelPanel(string str, UI_OkCancel.State state, bool isImg, JsonObjectCollection data = null)
    {
        if (GameObject.Find("SceneController").GetComponent<LoginScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LoginScene_Controller>().OpenOkCancelPanel(str, state, isImg);
        }
        else if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenOkCancelPanel(str, state, isImg, data);
        }
        else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenOkCancelPanel(str, state, isImg, data);
        }
        else if (GameObject.Find("SceneController").GetComponent<InvasionScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<InvasionScene_Controller>().OpenOkCancelPanel(str, state, isImg, data);
        }
    }

    /// <summary>
    /// WebRequest calls this twice per request, before and after the send, with different text;
    /// routing follows the same scene order as the other panel helpers.
    /// </summary>
    void OpenLoadingPanel(string str)
    {
        if (GameObject.Find("SceneController").GetComponent<LoginScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LoginScene_Controller>().OpenLoadingPanel(str);
        }
        else if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenLoadingPanel(str);
        }
        else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenLoadingPanel(str);
        }
        else if (GameObject.Find("SceneController").GetComponent<InvasionScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<InvasionScene_Controller>().OpenLoadingPanel(str);
        }
    }

    /// <summary>
    /// Called from DesposeWebRequest, from the timeout path in Update and, for explore/start, from
    /// FailWebRequestData; routing matches the other panel helpers.
    /// </summary>
    void CloseLoadingPanel()
    {
        if (GameObject.Find("SceneController").GetComponent<LoginScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LoginScene_Controller>().CloseLoadingPanel();
        }
        else if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().CloseLoadingPanel();
        }
        else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().CloseLoadingPanel();
        }
        else if (GameObject.Find("SceneController").GetComponent<InvasionScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<InvasionScene_Controller>().CloseLoadingPanel();
        }
    }
}
