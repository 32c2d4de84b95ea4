/*
 * Trains the SVM recogniser on three synthetic signal shapes and checks it labels fresh noisy
 * samples, before and after a save and reload. It also checks that it refuses to predict or save
 * without a model, and that clearing the samples keeps the model. Every sample follows the same
 * order: reset the one-sample buffer, add 200 values, then either label it and add it to the
 * training set, or predict. Two Kalman filter tests check settling and the angle wrap.
 */
using System;
using PatternRecogLib;
using Xunit;

public class PatternRecogTests
{
    /// <summary>
    /// Fixed seed, so every run draws the same noise and the results repeat.
    /// </summary>
    static readonly Random Noise = new Random(7);

    /// <summary>A 200-value sample of gesture id (1 a wave, 2 a ramp, 3 a step) with noise.</summary>
    static void FillSample(SVMMethod svm, int id)
    {
        svm.MyHandRecogOneBuffInit();
        for (int i = 0; i < 200; i++)
        {
            // The ramp runs from -1 at i=0 to 0.99 at i=199; the noise added below stays within
            // ±0.1.
            double value = id == 1 ? Math.Sin(i / 10.0) : id == 2 ? i / 100.0 - 1 : (i < 100 ? -0.5 : 0.5);
            svm.AddNodeToMyHandRecogOneBuff((float)(value + (Noise.NextDouble() - 0.5) * 0.2));
        }
    }

    static SVMMethod Trained()
    {
        SVMMethod svm = new SVMMethod();
        for (int id = 1; id <= 3; id++)
            for (int sample = 0; sample < 4; sample++)
            {
                FillSample(svm, id);
                // The label is set before the buffer is added, so the sample is filed under that
                // gesture; four per gesture make twelve.
                svm.CurrentActionID = id;
                svm.AddOneBuffToTotalBuff();
            }
        svm.TrainHandRecogSVMModel();
        return svm;
    }

    static void AssertRecognises(SVMMethod svm)
    {
        for (int id = 1; id <= 3; id++)
        {
            FillSample(svm, id);
            // A successful prediction writes the recognised gesture into CurrentActionID.
            Assert.True(svm.HandRecogSVMPredict());
            Assert.Equal(id, svm.CurrentActionID);
        }
    }

    [Fact]
    public void RecognisesGesturesBeforeAndAfterSaveAndLoad()
    {
        SVMMethod svm = Trained();
        AssertRecognises(svm);
        Assert.True(svm.SaveSVMModel("Tests"));

        SVMMethod loaded = new SVMMethod();
        Assert.True(loaded.LoadSVMModel("Tests"));
        AssertRecognises(loaded);
        // A name that was never saved makes loading fail.
        Assert.False(loaded.LoadSVMModel("NoSuchModel"));
    }

    [Fact]
    public void NoModelNoPredictionAndEveryFeatureIsFilled()
    {
        SVMMethod svm = new SVMMethod();
        FillSample(svm, 1);
        // Feature indexes are one-based: the 200th value carries index 200.
        Assert.Equal(200, svm.MyHandRecogOneBuff[199].Index);
        Assert.NotEqual(0, svm.MyHandRecogOneBuff[199].Value);
        Assert.False(svm.HandRecogSVMPredict());
        Assert.False(svm.SaveSVMModel("Nothing"));
    }

    [Fact]
    public void ClearingTheSamplesKeepsTheModel()
    {
        SVMMethod svm = Trained();
        svm.ClearAllSVMModel();
        Assert.Empty(svm.MyHandRecogKind);
        Assert.Equal(0, svm.CurrentActionID);
        AssertRecognises(svm);
    }

    [Fact]
    public void KalmanFilterSettlesOnAConstantAngle()
    {
        KalmanFilter filter = new KalmanFilter();
        filter.KalmanParameterSet(0.01F);
        float angle = 0;
        for (int step = 0; step < 1000; step++)
            angle = filter.kalman_update(0F, 0.5F);
        Assert.InRange(angle, 0.49F, 0.51F);
    }

    [Fact]
    public void AngleStaysContinuousNearMinusHalfPi()
    {
        KalmanFilter filter = new KalmanFilter();
        // With -1.45 first, 1.6 comes back as 1.6-π ≈ -1.54, near -1.45 rather than across the
        // wrap.
        Assert.Equal((float)(1.6 - Math.PI), filter.KalmanAngelCal(-1.45F, 1.6));
        // From -1.2 the same 1.6 is kept unchanged.
        Assert.Equal(1.6F, filter.KalmanAngelCal(-1.2F, 1.6));
        Assert.Equal(-1.5F, filter.KalmanAngelCal(-1.45F, -1.5));
    }
}
