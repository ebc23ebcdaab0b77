using System;

namespace NGReporter
{
    public class BarcodeGenerator
    {
    }
}
