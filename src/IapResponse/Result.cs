using System;
using System.Collections.Generic;

namespace IapResponse
{
    /// <summary>
    /// The result part of a store response: code "0000" is success, product holds count entries.
    /// </summary>
    [Serializable]
    public class Result
    {
        public string code;
        public int count;
        public List<Product> product;
    }
}
