using System;

namespace NGStatistics
{
    public class StatGroup
    {
    }
}
