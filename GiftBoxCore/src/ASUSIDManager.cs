/*
 * Signs an account in through a SOAP account service. Login serializes the credentials to JSON,
 * sends them with the class's fixed application identifiers and an operation code, and reads the
 * reply. On result code 1 it takes the customer id and ticket from the first entry of the returned
 * JSON list. The two small classes are the JSON shapes of the request and of each reply entry.
 */
namespace GiftBox.Core
{
	using System;
    using System.Collections.Generic;

	using GiftBox.Common;

	internal class BriveriaAccountParameters
	{
		public string login;
		public string passwd;
		
		public BriveriaAccountParameters()
		{
			login  = "";
			passwd = "";
		}
	}
	
	internal class BriveriaAccountData
	{
		public string cus_id;
		public string ticket;
		public string login;
		
		public BriveriaAccountData()
		{
			cus_id = "";
			ticket = "";
			login = "";
		}
	};
	
    class ASUSIDManager
    {
		private const string _AppID = @"YOUR_APP_ID";
		private const string _AppKey = @"YOUR_APP_KEY";


		/// <summary>
		/// Returns false when the call throws, when the reply cannot be parsed, or when the code is
		/// anything but 1; cus_id and ticket are written only on the success path.
		/// </summary>
		public bool Login(string account, string userPassword, ref string cus_id, ref string ticket)
		{
			bool rt = false;

			try
			{
				string strParameters = Common.JsonSerializer.ToJSON<BriveriaAccountParameters>( new BriveriaAccountParameters(){ login=account, passwd=userPassword});

				ASUSIDTestServiceReference.awscusinfoSoapClient soapSrv = new ASUSIDTestServiceReference.awscusinfoSoapClient();
				ASUSIDTestServiceReference.WSResult result = soapSrv.call(_AppID, _AppKey, @"w000000011", strParameters);
				
				soapSrv.Close();

				if (result.ResultCode == 1)
				{
					var data = Common.JsonSerializer.DeserializeJSon<List<BriveriaAccountData>>(result.ReturnData);
					
					cus_id = data[0].cus_id;
					ticket = data[0].ticket;
					
					rt = true;
				}

			}
			catch (Exception)
			{
			}

			return rt;
		}

    }
}
