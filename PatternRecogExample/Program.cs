using System;
using PatternRecogLib;

/// <summary>
/// Example caller of PatternRecogLib: trains SVMMethod on three made-up gestures, predicts new
/// samples, saves and loads the model, then filters a made-up angle with KalmanFilter.
/// </summary>
class Program
{
    static readonly string[] GestureNames = { "", "挥动", "上抬", "握拳" };
    static readonly Random Noise = new Random(1);

    /// <summary>One reading of gesture id at step i of 200: a wave, a ramp or a step, with noise.</summary>
    static float Reading(int id, int i)
    {
        double value = id == 1 ? Math.Sin(i / 10.0) : id == 2 ? i / 100.0 - 1 : (i < 100 ? -0.5 : 0.5);
        return (float)(value + (Noise.NextDouble() - 0.5) * 0.2);
    }

    static void FillSample(SVMMethod svm, int id)
    {
        svm.MyHandRecogOneBuffInit();
        for (int i = 0; i < 200; i++)
            svm.AddNodeToMyHandRecogOneBuff(Reading(id, i));
    }

    static void PredictEach(SVMMethod svm, string title)
    {
        Console.Write(title);
        for (int id = 1; id <= 3; id++)
        {
            FillSample(svm, id);
            svm.HandRecogSVMPredict();
            Console.Write("  {0} -> {1}", id, svm.CurrentActionID);
        }
        Console.WriteLine();
    }

    static void Main()
    {
        SVMMethod svm = new SVMMethod();
        for (int id = 1; id <= 3; id++)
            for (int sample = 0; sample < 5; sample++)
            {
                FillSample(svm, id);
                svm.CurrentActionID = id;
                svm.AddOneBuffToTotalBuff();
                Console.WriteLine("sample of gesture {0} ({1})", id, GestureNames[id]);
            }
        svm.TrainHandRecogSVMModel();
        PredictEach(svm, "predicted after training:");

        Console.WriteLine("saved: {0}", svm.SaveSVMModel("Example"));
        SVMMethod loaded = new SVMMethod();
        Console.WriteLine("loaded: {0}", loaded.LoadSVMModel("Example"));
        PredictEach(loaded, "predicted after loading: ");

        KalmanFilter filter = new KalmanFilter();
        filter.KalmanParameterSet(0.01F);
        float angle = 0;
        for (int step = 1; step <= 1000; step++)
        {
            angle = filter.kalman_update(0.0F, 0.5F);
            if (step % 200 == 0)
                Console.WriteLine("kalman step {0}: gyro 0, accelerometer angle 0.5 -> {1:F4}", step, angle);
        }
    }
}
