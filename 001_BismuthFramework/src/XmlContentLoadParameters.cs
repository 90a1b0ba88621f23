/*
 * A dictionary of objects keyed by string, which can be created already holding one key and value.
 */
using System;
using System.Collections.Generic;

namespace Bismuth.Framework
{
    public class XmlContentLoadParameters : Dictionary<String, Object>
    {
        public XmlContentLoadParameters()
        { }

        public XmlContentLoadParameters(string key, object value)
        {
            Add(key, value);
        }
    }
}
