// Stand-in for the Razorpay .NET SDK (namespace Razorpay.Api), with only the members that the pages of
// 002_ConnectDotNet/src/RazorPay call. The payment gateway is a billing service that can't be reached
// here: it answers "unpaid". Orders, customers and virtual accounts are made locally (status "created",
// nothing paid), and no payment or webhook signature is ever accepted.
using System;
using System.Collections.Generic;

namespace Razorpay.Api
{
    public class RazorpayClient
    {
        public RazorpayClient(string key, string secret) { }

        public Order Order => new Order();
        public Customer Customer => new Customer();
        public VirtualAccount VirtualAccount => new VirtualAccount();
    }

    /// <summary>An object of the gateway: its attributes by name.</summary>
    public class Entity
    {
        protected Dictionary<string, object> attributes = new Dictionary<string, object>();

        public dynamic this[string name]
        {
            get { return attributes.TryGetValue(name, out object value) ? value : ""; }
            set { attributes[name] = value; }
        }

        protected T Make<T>(string prefix, Dictionary<string, object> options) where T : Entity, new()
        {
            T entity = new T();
            foreach (var option in options) entity.attributes[option.Key] = option.Value;
            entity.attributes["id"] = prefix + "_" + Guid.NewGuid().ToString("N").Substring(0, 14);
            entity.attributes["entity"] = typeof(T).Name.ToLower();
            entity.attributes["created_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return entity;
        }
    }

    public class Order : Entity
    {
        public Order Create(Dictionary<string, object> options)
        {
            Order order = Make<Order>("order", options);
            order["amount_paid"] = 0;
            order["amount_due"] = order["amount"];
            order["status"] = "created";
            order["attempts"] = 0;
            return order;
        }
    }

    public class Customer : Entity
    {
        public Customer Create(Dictionary<string, object> options) => Make<Customer>("cust", options);
    }

    public class VirtualAccount : Entity
    {
        public VirtualAccount Create(Dictionary<string, object> options)
        {
            VirtualAccount account = Make<VirtualAccount>("va", options);
            account["status"] = "active";
            account["receivers"] = new List<Dictionary<string, object>>();
            return account;
        }
    }

    public class SignatureVerificationError : Exception
    {
        public SignatureVerificationError(string message) : base(message) { }
    }

    public static class Utils
    {
        /// <summary>No payment is made here: the signature of a payment is never valid.</summary>
        public static void verifyPaymentSignature(Dictionary<string, string> attributes)
        {
            throw new SignatureVerificationError("Invalid signature passed");
        }

        public static void verifyWebhookSignature(string payload, string signature, string secret)
        {
            throw new SignatureVerificationError("Invalid signature passed");
        }
    }
}
