/*
 * Wraps an ExpandoObject so members can be added, read and replaced by string name at run time,
 * while Instance still allows normal dynamic member access. Every method casts Instance to a
 * string-keyed dictionary, so Instance must stay an ExpandoObject or another IDictionary<string,
 * object>.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace PriceParser.Model
{
    public class DynamicObject
    {
        public dynamic Instance;

        public DynamicObject(ExpandoObject expando)
        {
            Instance = expando;
        }

        public DynamicObject()
        {
            Instance = new ExpandoObject();
        }

        public void AddProperty(string name, object value)
        {
            // Dictionary allows to add a dynamic property on existing variable
            var dict = (IDictionary<string, object>)Instance;
            // Add throws when the name already exists, so adding the same name twice fails.
            // SetProperty is the way to overwrite a value.
            dict.Add(name, value);
        }

        public dynamic GetProperty(string name)
        {
            var dict = (IDictionary<string, object>)Instance;
            // A name that is missing and a name stored with a null value both give null, so
            // callers cannot tell the two apart.
            if (dict.ContainsKey(name))
            {
                return dict[name];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The indexer adds the name when it is absent and replaces the value when it is present,
        /// so repeated names never throw here.
        /// </summary>
        public void SetProperty(string name, object value)
        {
            ((IDictionary<string, object>)Instance)[name] = value;
        }

        /// <summary>
        /// The delegate is stored as an ordinary member, so Instance.methodName() invokes it
        /// through dynamic dispatch. A repeated name throws, as in AddProperty.
        /// </summary>
        public void AddMethod(Action methodBody, string methodName)
        {
            // Action is type returning void
            AddProperty(methodName, methodBody);
        }
    }
}
