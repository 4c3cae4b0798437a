// Stand-in for the WebApiBackEnd library: the ApiVisible marker attribute put on model properties.
using System;

namespace WebApiBackEnd
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ApiVisibleAttribute : Attribute
    {
        public ApiVisibleAttribute(bool visible)
        {
        }
    }
}
