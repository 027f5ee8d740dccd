/*
 * Generic ValueBase over a Dictionary; it has no menu attribute, so only closed subclasses appear
 * in the menu.
 */
using System.Collections.Generic;

namespace VelroLix.Values.Simple
{
    public class DictionaryValue<TKey, TValue> : ValueBase<Dictionary<TKey, TValue>>
    {
    }
}
