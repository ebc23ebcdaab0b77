using System;

namespace NGStatistics
{
    public class StatDefinitionItem
    {
    }
}
