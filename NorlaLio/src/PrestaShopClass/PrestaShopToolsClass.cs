/*
 * Uploads one image file to a PrestaShop web service URL as a multipart form field named "image"
 * and returns the response body. It authenticates with the key as the user name and an empty
 * password. An error while reading the response is written to the console and yields an empty
 * string. Errors while reading the file or sending the request are not caught here.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace NorlaLio.PrestaShopClass
{
	public class PrestaShopToolsClass
	{
		public string ExecuteImage(string url, string key, string method, string imagePath)
		{
			string boundary = "----------------------------";
			string returnedXml = "";

			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Credentials = new NetworkCredential(key, "");
			request.Method = method;

			request.ContentType = "multipart/form-data; boundary=" + boundary;

			byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
			string formdataTemplate = "--" + boundary + "\nContent-Disposition: form-data; name=\"image\"; filename=\"image.jpg\";\r\nContent-Type: image/pjpeg\r\n\r\n";
			byte[] formitembytes = System.Text.Encoding.ASCII.GetBytes(formdataTemplate);

			byte[] buffer;
			using (FileStream fileStream = System.IO.File.OpenRead(imagePath))
			{
				buffer = new byte[fileStream.Length];
				while (fileStream.Read(buffer, 0, buffer.Length) > 0) ;
			}
			// The body is written in this order: the part header, the file bytes, then the closing
			// boundary.
			Stream requestStream = request.GetRequestStream();
			requestStream.Write(formitembytes, 0, formitembytes.Length);
			requestStream.Write(buffer, 0, buffer.Length);
			requestStream.Write(boundarybytes, 0, boundarybytes.Length);
			requestStream.Close();

			WebResponse response = null;
			StreamReader stIn = null;

			try
			{
				response = request.GetResponse();
				Stream responseStream = response.GetResponseStream();
				stIn = new StreamReader(responseStream, Encoding.UTF8);
				returnedXml = stIn.ReadToEnd();

				response.Close();
				stIn.Close();
			}
			catch (Exception e)
			{
				Console.Write("erreur : " + e.Message);
			}
			return returnedXml;
		}
	}
}
