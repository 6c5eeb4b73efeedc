/*
 * Checks an EU VAT number in one of two ways. Check calls the checkVatService proxy and, when the
 * number is valid, copies the returned name and address into the public fields. CheckUri posts the
 * query to a web page and searches the returned text. Both report any failure by returning false,
 * and an exception message is kept in scError.
 */
using System;
using System.Net;
using System.IO;
using NorlaLio;
using NorlaLio.eu.europa.ec;

namespace NorlaLio
{
public class CheckVat {
	public string scName = "";
	public string scAdress = "";
	public string scError = "";

	public bool Check(string lcCountryCode, string lcVatNumber)
	{
        checkVatService service = new checkVatService();
		bool valid = false;
		string name = "";
		string address = "";
		// The fields are cleared first so that the results of an earlier call cannot survive a
		// failed one.
		scName = "";
		scAdress = "";
		scError = "";

		try
		{
			service.checkVat (ref lcCountryCode, ref lcVatNumber, out valid, out name, out address);
		}
		catch (Exception e)
		{
			scError = e.Message;
		}

		if (valid) {
			if (name != null)
				scName = name;

			if (address != null)
				scAdress = address;

			return true;
		}
		return false;
	}

	public bool CheckUri(string lcCountryCode, string lcVatNumber)
	{
		try
		{
			string url = "http://ec.europa.eu/taxation_customs/vies/viesquer.do?ms=" + lcCountryCode + "&iso=" + lcCountryCode + "&vat=" + lcVatNumber;
			HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(url);
			httpReq.Method = "POST";
			HttpWebResponse httpResponse = (HttpWebResponse)httpReq.GetResponse();
			Stream receiveStream = httpResponse.GetResponseStream();
			StreamReader readStream = new StreamReader(receiveStream);
			string readStr = readStream.ReadToEnd();
			httpResponse.Close();
			// Validity is read from the page text alone, so any page without that phrase counts as
			// invalid, including an error page.
			if (readStr.IndexOf("Yes, valid VAT number") > 0)
				return true;
			else
				return false;
		}
		catch (Exception e)
		{
			scError = e.Message;
		}
		return false;
	}
}
}
