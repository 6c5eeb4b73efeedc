using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;

using NorlaLio.JsonClass;

namespace NorlaLio.GoogleClass
{
    /// <summary>
    /// Base for API requests: builds the URL with the API key and sends a Bearer token.
    /// </summary>
    public class GoogleRequestClass
    {
        public string strKind;
        public string strGoogleID;
        internal string strUsername;
        internal string strPassword;

        /// <summary>
        /// Static, so SetApiKey changes the key for every instance.
        /// </summary>
        internal static string ApiKey = "YOUR_API_KEY";

        internal bool bModified;

        public bool RequestError;
        public Exception Error;
        internal string _strApiUrl;

        internal void RefreshToken()
        {
        }

        //-----------------------------------
        // Gestion du token d'authentification

        internal String AuthToken = "";
        //-----------------------------------
        // CONSTRUCTOR

        public GoogleRequestClass()
        {
            bModified = false;
            RequestError = false;
        }

        public virtual void init(String pstrUser, String pstrPassword)
        {
        }

        public String GetAuthToken()
        {
            return AuthToken;
        }

        public void SetToken(String pstrToken)
        {
            AuthToken = pstrToken;
        }

        public void SetApiKey(String pstrApiKey)
        {
            ApiKey = pstrApiKey;
        }
        //---------------------------------------------------------------------
        // CERTIFICATE VALIDATION
        //
        // Accepte uniquement un certificat serveur valide
        //---------------------------------------------------------------------

        internal bool AcceptValidCertificate(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }
        //---------------------------------------------------------------------
        // REQUETE HTTP
        //
        // Effectue une requête http et retourne la réponse de la requête
        // - pstrApiUrl : url de l'API
        // - pstrRequest : Commande de la requête http
        // - pUrlParam : Parmètres passés dans l'url
        // - pstrHeaderValue : Clés/valeurs à rajouter dans l'en-tête http:
        //   (" clé / valeur ' ou ' valeur ' séparées par , ou ; )
        // - pstrJson : json envoyé si la requête est un POST
        //---------------------------------------------------------------------

        public virtual string Request(string pstrApiUrl, string pstrRequest, List<string> pUrlParam, string pstrHeaderValue, string pstrJson)
        {
            RequestError = false;

            // A "?" is always added. Each parameter is followed by "&", and the key comes last,
            // for example base+req?a=1&key=K.
            string strQuery = pstrApiUrl + pstrRequest + "?";

            if (pUrlParam != null)
            {
                foreach (string param in pUrlParam)
                {
                    strQuery = strQuery + param + "&";
                }
            }

            strQuery = strQuery + "key=" + ApiKey;

            try
            {
                HttpWebRequest request = WebRequest.Create(strQuery) as HttpWebRequest;

                // Le callBack vérifie la validité du certificat ssl du serveur
                System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(AcceptValidCertificate);

                request.Method = "GET";
                request.Headers.Add("Authorization: Bearer " + AuthToken);

                // Headers.Add here expects a single "name: value" string.
                if (!String.IsNullOrEmpty(pstrHeaderValue)) request.Headers.Add(pstrHeaderValue);

                // GET unless a JSON body is given; a body turns the request into a POST.
                if (!String.IsNullOrEmpty(pstrJson))
                {
                    byte[] jsonBuffer = System.Text.Encoding.UTF8.GetBytes(pstrJson);

                    request.Method = "POST";
                    request.ContentType = "application/json; charset=UTF-8";
                    request.UserAgent = "Google APIs Explorer";
                    request.Accept = "application/json";
                    request.ContentLength = jsonBuffer.Length;

                    //Le cookie dans la requête n'est pas nécessaire et provoque des erreurs.
                    request.CookieContainer = new CookieContainer();
                    //Mise en place de ces propriétés (Permet d'effectuer les Post de GoogleDrive correctement)
                    request.KeepAlive = false;
                    request.ProtocolVersion = HttpVersion.Version10;

                    // Envoi du flux JSON.
                    Stream writeStream = request.GetRequestStream();
                    writeStream.Write(jsonBuffer, 0, jsonBuffer.Length);
                    writeStream.Close();
                }

                // The API replies in UTF-8.
                using (StreamReader loResponseStream = new
                    StreamReader(request.GetResponse().GetResponseStream(), System.Text.Encoding.UTF8))
                    return loResponseStream.ReadToEnd();
            }
            catch (Exception e)
            {
                RequestError = true;
                Error = e;
            }

            // Returns null on failure; the cause is left in RequestError and Error.
            return null;
        }

        //---------------------------------------------------------------------
        // ECRIT YYYY-MM-DDTHH:MM:SS><TIMEZONE<

        public static string ConvertToGoogleUrlDateFormat(DateTime pDate)
        {
            string strDate = pDate.Year + "-";

            if (pDate.Month < 10) strDate += "0" + pDate.Month + "-";
            else strDate += pDate.Month + "-";

            if (pDate.Day < 10) strDate += "0" + pDate.Day + "T";
            else strDate += pDate.Day + "T";

            if (pDate.Hour < 10) strDate += "0" + pDate.Hour + ":";
            else strDate += pDate.Hour + ":";

            if (pDate.Minute < 10) strDate += "0" + pDate.Minute + ":";
            else strDate += pDate.Minute + ":";

            // The offset is the local time zone's on that date, summer or winter time.
            if (pDate.Second < 10) strDate += "0" + pDate.Second + pDate.ToString("zzz");
            else strDate += pDate.Second + pDate.ToString("zzz");

            return strDate;
        }
        //---------------------------------------------------------------------
        // CONVERT GOOGLE DATE FORMAT TO DATE
        //
        // Convert a google date format værding YYYY-MM-DDTHH:MM:SS+XXXXX into DateTime
        //---------------------------------------------------------------------

        public static DateTime ConvertGoogleDateFormatToDateTime(String pstrGoogleDate)
        {
            // A date with no 'T' (an all-day event's) is midnight. A '+', '-' or "Z" offset is
            // removed from the time.
            String[] googleDate = pstrGoogleDate.Split('T');

            String[] date = googleDate[0].Split('-');
            String[] time = googleDate.Length > 1 ? googleDate[1].Split('+', '-', 'Z')[0].Split(':') : new String[0];

            int iYear = int.Parse(date[0]);
            int iMonth = int.Parse(date[1]);
            int iDay = int.Parse(date[2]);

            int iHour = 0;
            int iMinutes = 0;
            int iSeconds = 0;

            switch (time.Length)
            {
                case 1: //HOUR ONLY
                    iHour = int.Parse(time[0]);
                    break;

                case 2: //HOUR & MINUTES
                    iHour = int.Parse(time[0]);
                    iMinutes = int.Parse(time[1]);
                    break;

                case 3: //HOUR, MINUTES & SECONDS
                    iHour = int.Parse(time[0]);
                    iMinutes = int.Parse(time[1]);
                    iSeconds = int.Parse(time[2].Split('+')[0]);
                    break;
            }

            // The zone offset is dropped, and the result keeps the wall-clock time with Kind set
            // to Unspecified.
            return new DateTime(iYear, iMonth, iDay, iHour, iMinutes, iSeconds);
        }
    }
    //============================================================================
    // GOOGLE JSON REQUEST
    //============================================================================

    public class GoogleJsonRequestClass : GoogleRequestClass
    {
        /* JSON CLASSE*/
        internal JsonDocumentClass Json;

        //---------------------------------------------------------------------
        // CONSTRUCTOR

        public GoogleJsonRequestClass() :
            base()
        {
            Json = new JsonDocumentClass();
        }
        //---------------------------------------------------------------------
        // JSON REQUEST
        //
        // Effectue une requête http et retourne la réponse de la requête
        // decoupé dans une arborescence d'objet
        // - pstrRequest : Commande de la requête http
        // - pUrlParam : Parmètres passés dans l'url
        // - pstrHeaderValue : Clés/valeurs à rajouter dans l'en-tête http:
        //   " clé / valeur " ou " valeur " séparées par , ou ;
        // - pstrJson : json envoyé si la requête est un POST:
        //---------------------------------------------------------------------

        public virtual JsonDocumentClass JsonRequest(string pstrRequest, List<string> pUrlParam, String pstrHeaderValue, String pstrJson)
        {
            // Uses the base URL set by the derived class, such as the calendar URL in
            // GoogleEventClass.
            return JsonRequest(_strApiUrl, pstrRequest, pUrlParam, pstrHeaderValue, pstrJson);
        }

        public virtual JsonDocumentClass JsonRequest(string pstrApiUrl, string pstrRequest, List<string> pUrlParam, String pstrHeaderValue, String pstrJson)
        {
            string strResponse = Request(pstrApiUrl, pstrRequest, pUrlParam, pstrHeaderValue, pstrJson);

            // Returns null both on a request failure and on an empty reply.
            if (String.IsNullOrEmpty(strResponse)) return null;

            JsonDocumentClass jsonDoc = new JsonDocumentClass();

            jsonDoc.Load(strResponse);

            return jsonDoc;
        }
        //---------------------------------------------------------------------
        // GET FIRST FIELD
        //
        // Récupère le premier champs dont le libellé est égal à pstrFieldName
        //---------------------------------------------------------------------

        public virtual JsonElementClass GetFirstField(string pstrFieldName)
        {
            JsonElementClass jsonValue = null;
            int iFields = 0;

            while (jsonValue == null && iFields < Json.Elements.Count)
            {
                // Looks only at top-level fields, ignoring quotes in the names.
                if (Json.Elements[iFields].strElementName.Replace("\"", "") == pstrFieldName) jsonValue = Json.Elements[iFields];

                iFields++;
            }

            return jsonValue;
        }

        //---------------------------------------------------------------------
        // INIT FIELDS
        //---------------------------------------------------------------------

        internal void InitFields(JsonListClass pDoc)
        {
            if (pDoc != null)
            {
                // A ROOT node is used as it is, not copied; any other node is cast to a structure,
                // and that cast throws for an array.
                if (pDoc.strTypeOfElement == "ROOT")
                    Json = (JsonDocumentClass)pDoc;
                else
                {
                    Json = new JsonDocumentClass();
                    Json.Load((JsonStructureClass)pDoc);
                }
            }
        }

        // -----------------
        // Set Field
        // 
        // Set string fields
        //-------------------------------

        public void SetField(string pstrName, string pstrValue, string pstrTypeOfValue)
        {
            // Adds the field when it is absent, and updates it only when its type tag is "VALUE";
            // array and structure fields are left unchanged.
            JsonElementClass jsonElement = Json.GetFirstElement(pstrName);

            if (jsonElement == null)
            {
                Json.Elements.Add(new JsonValueClass(pstrName, pstrValue, pstrTypeOfValue, Json));
                return;
            }
            if (jsonElement.strTypeOfElement == "VALUE")
                ((JsonValueClass)jsonElement).SetValue(pstrValue, pstrTypeOfValue);
        }
    }
}
