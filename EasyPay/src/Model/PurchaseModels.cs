/*
 * What the purchase screens show and keep: a plan as offered (its shown price can change after
 * binding), a cached payment code, and the order the SDK build sends to the pay service.
 */
using System;
using GalaSoft.MvvmLight;
using NetPowAnalysisUnite;

namespace EasyPay.Model
{
    public class PurchaseItem : ObservableObject
    {
        private string price;
        public string Price
        {
            get { return price; }
            set { Set(() => Price, ref price, value); }
        }

        private string displayPrice;
        /// <summary>
        /// Equal to Price until something sets another text.
        /// </summary>
        public string DisplayPrice
        {
            get { return displayPrice ?? Price; }
            set { Set(() => DisplayPrice, ref displayPrice, value); }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { Set(() => Name, ref name, value); }
        }

        public string StoreID { get; set; }
        public int? VIPType { get; set; }

        private bool isRecommand;
        public bool IsRecommand
        {
            get { return isRecommand; }
            set { Set(() => IsRecommand, ref isRecommand, value); }
        }
    }

    public class QRCodeModel
    {
        public PurchaseItem PurchaseItem { get; set; }
        public LoginType CurrentLoginType { get; set; }
        public PayResult PayResult { get; set; }
        public DateTime CreatTime { get; set; }
    }

    public class CreatePaymentModel
    {
        public string userId { get; set; }
        public string token { get; set; }
        public string functionId { get; set; }
        public string partnerOrder { get; set; }
        public string packageName { get; set; }
        public string productName { get; set; }
        public string productDesc { get; set; }
        public int vipLength { get; set; }
        public double price { get; set; }
        public string prices { get; set; }
        public string installDate { get; set; }
        public string ver { get; set; }
    }
}
