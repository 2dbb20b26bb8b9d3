using System;
using System.Collections.Generic;

namespace IapResponse
{
    [Serializable]
    public class Result
    {
        public string code;
        public string message;
        public int count;
        public List<Product> product;
    }
}
