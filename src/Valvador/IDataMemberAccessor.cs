/*
 * Abstracts getting, setting, removing and checking the presence of one typed member on a given
 * object.
 */
using System;

namespace Valvador
{
    public interface IDataMemberAccessor
    {
        Type Type { get; }

        object GetValue(object obj);

        void SetValue(object obj, object value);

        bool Remove(object obj);

        bool Exists(object obj);
    }
}
