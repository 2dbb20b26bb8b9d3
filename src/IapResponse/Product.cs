using System;

namespace IapResponse
{
    [Serializable]
    public class Product
    {
        public string id;
        public string name;
        public double price;
        public double validity;
        public Status status;
    }
}
