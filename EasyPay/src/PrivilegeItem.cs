/*
 * One membership plan as the pay service prices it. Plans sort with the permanent plan (VIPType
 * 13) first, then by price from high to low, so the first plan is the one the offers name.
 */
using System;

namespace EasyPay
{
    public class PrivilegeItem : IComparable<PrivilegeItem>
    {
        public const int PermanentVIPType = 13;

        public string Key { get; set; }
        public string Price { get; set; }
        public double DigitalPrice { get; set; }
        public string Title { get; set; }
        public int? VIPType { get; set; }
        public string Unit { get; set; }

        public int CompareTo(PrivilegeItem other)
        {
            var isPermanent = VIPType == PermanentVIPType;
            var otherIsPermanent = other.VIPType == PermanentVIPType;
            if (isPermanent != otherIsPermanent)
            {
                return isPermanent ? -1 : 1;
            }
            return other.DigitalPrice.CompareTo(DigitalPrice);
        }
    }

    public class PayResult
    {
        public bool IsSuccess { get; set; }
        public UserAccountType UserAccountType { get; set; }
        /// <summary>
        /// The payment text (QR code content) of a successful request.
        /// </summary>
        public string SuccessMessage { get; set; }
        public string PurchaseOrder { get; set; }
    }
}
