/*
 * Marker attribute without members, applied to the App class.
 */
using System;

namespace zalrator.SuperDimension
{
    internal class AppLoaderAttribute : Attribute { }
}
