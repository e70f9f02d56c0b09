/*
 * Checks user-entered activation codes against SHA-1 hashes with end dates that are loaded from a
 * JSON text asset in Resources. On success it sets the application's IsActivated option. The
 * constructor fills a hash-to-date dictionary once, and TryActivate hashes the input, looks it up,
 * and then checks the date.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using Assets.FenvilorLib.Unity3D.Application;
using Boomlagoon.JSON;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.PromoCode
{
	public class ActivationCodeManager
	{
		public enum ActivationResult
		{
			Success,
			InvalidCode,
			ExpiredCode
		}

		#region CONSTRUCTOR

		public ActivationCodeManager()
			: this(PathToJson)
		{

		}

	    #endregion

	    #region VARIABLES
		private static string PathToJson = "promo_codes";
		private Dictionary<string, DateTime> _activationCodes = new Dictionary<string, DateTime>();
        #endregion

	    public ActivationCodeManager(string pathToJson)
		{
			// Writes the static field, so a later parameterless construction loads the path last
			// given here instead of "promo_codes".
			PathToJson = pathToJson;

			var json = Resources.Load<TextAsset>(PathToJson).text;
			var codes = JSONArray.Parse(json);
			foreach (var token in codes)
			{
			    // Each entry needs "hash" and "end". The end date is parsed with en-US rules
			    // regardless of the device culture, and a duplicate hash makes Add throw.
			    var endTime = Convert.ToDateTime(token.Obj.GetString("end"),new CultureInfo("en-US"));
                _activationCodes.Add(token.Obj.GetString("hash"), endTime);
			}
		}

        #region PREPARE CODE
		public ActivationResult TryActivate(string code)
		{
			// Codes match regardless of letter case because the input is upper-cased, under the
			// current culture, before hashing. A null code throws here.
			var hash = Sha1(code.ToUpper());


			if (!_activationCodes.ContainsKey(hash))
			{
				return ActivationResult.InvalidCode;
			}
			// Only the date part of the end value is compared with the current time, so a code
			// already counts as expired from the first moment of its end day.
			if (_activationCodes[hash].Date < DateTime.Now)
			{
				return ActivationResult.ExpiredCode;
			}
            ApplicationBase.Options.IsActivated = true;
		    return ActivationResult.Success;
		}

        private string ConvertToHex(IEnumerable<byte> data)
        {
            var decoded = new System.Text.StringBuilder();
            // Each byte becomes two lowercase hex digits, high nibble first: 0xA7 gives "a7", so a
            // 20-byte SHA-1 digest yields 40 characters.
            foreach (var sByte in data)
                for (int i = 0, dec = (sByte >> 4) & 0x0F; i < 2; dec = sByte & 0x0F, i++)
                decoded.Append((char)((0 <= dec && dec <= 9) ? ('0' + dec) : ('a' + (dec - 10))));
            return decoded.ToString();
        }

        private string Sha1(string text)
        {	
            // ISO-8859-1 turns each character into exactly one byte before hashing.
            var encoding = System.Text.Encoding.GetEncoding("ISO-8859-1");
            var data = encoding.GetBytes(text);
            var sha1 = new SHA1CryptoServiceProvider();
            var hashed = sha1.ComputeHash(data);
            return ConvertToHex(hashed);
        }
        #endregion
	}


}
