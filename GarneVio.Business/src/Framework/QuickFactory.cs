using System;
using System.Collections.Generic;

namespace GarneVio.Business.Framework
{
    /// <summary>
    /// Creates instances by key from registered creators; an unknown key takes the default creator.
    /// </summary>
    public class QuickFactory<TKey, TBaseType, TParam> : IFactory<TKey, TBaseType, TParam>
    {
        private readonly Dictionary<TKey, Func<TParam, TBaseType>> creators = new Dictionary<TKey, Func<TParam, TBaseType>>();
        private readonly Func<TParam, TBaseType> defaultCreator;

        public QuickFactory()
        {
        }

        public QuickFactory(Func<TParam, TBaseType> defaultCreator)
        {
            this.defaultCreator = defaultCreator;
        }

        public void Register(TKey key, Func<TParam, TBaseType> creator)
        {
            creators[key] = creator;
        }

        public TBaseType Create(TKey key, TParam param)
        {
            Func<TParam, TBaseType> creator;
            if (creators.TryGetValue(key, out creator) || (creator = defaultCreator) != null)
            {
                return creator(param);
            }

            return default(TBaseType);
        }
    }
}
