// Stand-in for the receipt-verification data classes of the ONE store IAP plugin that BillingManager reads with
// LitJson (IapVerifyReceipt.VerifyReceipt, IapVerifyReceipt.Product); plain fields.
using System;
using System.Collections.Generic;

namespace IapVerifyReceipt
{
	[Serializable]
	public class VerifyReceipt
	{
		public int status;
		public string detail;
		public string message;
		public int count;
		public List<Product> product = new List<Product>();
	}

	[Serializable]
	public class Product
	{
		public string log_time;
		public string appid;
		public string product_id;
		public double charge_amount;
		public string tid;
		public string detail_pname;
		public string bp_info;
		public string tcash_flag;
	}
}
