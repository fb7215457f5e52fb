/*
 * Declares name-based resolution of typed values, plus a value-to-text formatter.
 */
using System;

namespace Contracts
{
    internal interface IResolver
	{
		T Resolve<T>(string name);
		object ResolveType(string name, Type type);
		string Format(object value);
    }
}
