using System;

namespace IapResponse
{
    /// <summary>
    /// One product of a store response; status.code "PH00" marks a purchase in the history.
    /// </summary>
    [Serializable]
    public class Product
    {
        public string id;
        public string name;
        public int price;
        public double validity;
        public Status status;
    }
}
