/*
 * Carries the product code of a removed application, set once at construction and read-only
 * afterwards.
 */
namespace GiftBox.Core
{
    using System;

    internal class AppRemovedEventArgs
    {
        public String ProductCode { get; private set; }

        public AppRemovedEventArgs( String productCode )
        {
            ProductCode = productCode;
        }
    }
}
