namespace SpeedTest
{
    /// <summary>
    /// Thrift enum of the kinds of speed test. SpeedDiagram compares (int) of these with
    /// SpeedTestResult.TestType.
    /// </summary>
    public enum TestType
    {
        WriteSequential = 1,
        ReadSequential = 2,
    }
}

/// <summary>
/// Thrift constants for SpeedTestResult.TestType, a byte on the wire. They are the values of
/// SpeedTest.TestType, so the chart finds the results that DoWork records.
/// </summary>
public class TestTypes
{
    public const byte Write = (byte)SpeedTest.TestType.WriteSequential;
    public const byte Read = (byte)SpeedTest.TestType.ReadSequential;
}
