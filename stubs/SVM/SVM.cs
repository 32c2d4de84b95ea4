// Small working replacement for the SVM library that PatternRecogLib.SVMMethod uses (namespace SVM):
// no package with this API is served. Only the members SVMMethod calls, doing the real work:
// C-SVC with an RBF kernel (C = 1, gamma = 1/maxIndex by default) trained by SMO, several classes
// by one-against-one voting; RangeTransform scales each feature to [-1, 1]; model and range are
// written to and read from text files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SVM
{
    public class Node
    {
        public int Index;
        public double Value;

        public Node(int index, double value)
        {
            Index = index;
            Value = value;
        }
    }

    public class Problem
    {
        public int Count;
        public double[] Y;
        public Node[][] X;
        public int MaxIndex;

        public Problem(int count, double[] y, Node[][] x, int maxIndex)
        {
            Count = count;
            Y = y;
            X = x;
            MaxIndex = maxIndex;
        }
    }

    /// <summary>
    /// Only C, Gamma and Eps can be set, while the kernel is always RBF and the SVM type is always
    /// C-SVC, unlike LIBSVM's parameter set, which lets both be chosen.
    /// </summary>
    public class Parameter
    {
        public double C = 1;
        /// <summary>0 means 1/maxIndex.</summary>
        public double Gamma = 0;
        public double Eps = 1e-3;
    }

    static class Text
    {
        public static string Of(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        public static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }
    }

    public class RangeTransform
    {
        readonly double[] min;
        readonly double[] max;

        RangeTransform(double[] min, double[] max)
        {
            this.min = min;
            this.max = max;
        }

        /// <summary>The range of each feature 1..MaxIndex over the rows; a missing feature counts as 0.</summary>
        public static RangeTransform Compute(Problem prob)
        {
            double[] min = new double[prob.MaxIndex + 1];
            double[] max = new double[prob.MaxIndex + 1];
            for (int k = 1; k <= prob.MaxIndex; k++)
            {
                min[k] = double.MaxValue;
                max[k] = double.MinValue;
                foreach (Node[] row in prob.X)
                {
                    Node node = row.FirstOrDefault(n => n.Index == k);
                    double v = node == null ? 0 : node.Value;
                    min[k] = Math.Min(min[k], v);
                    max[k] = Math.Max(max[k], v);
                }
            }
            return new RangeTransform(min, max);
        }

        /// <summary>Maps each value from its feature's range onto [-1, 1]; a constant feature gives 0.</summary>
        public Node[] Transform(Node[] input)
        {
            Node[] output = new Node[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                int k = input[i].Index;
                double v = input[i].Value;
                // A constant feature becomes 0 here, while LIBSVM's svm-scale leaves such a
                // feature out of its output.
                if (k < min.Length && max[k] > min[k])
                    v = -1 + 2 * (v - min[k]) / (max[k] - min[k]);
                else if (k < min.Length)
                    v = 0;
                output[i] = new Node(k, v);
            }
            return output;
        }

        public static void Write(string file, RangeTransform r)
        {
            List<string> lines = new List<string>();
            for (int k = 1; k < r.min.Length; k++)
                lines.Add(k + " " + Text.Of(r.min[k]) + " " + Text.Of(r.max[k]));
            File.WriteAllLines(file, lines);
        }

        public static RangeTransform Read(string file)
        {
            string[] lines = File.ReadAllLines(file).Where(l => l.Trim().Length > 0).ToArray();
            double[] min = new double[lines.Length + 1];
            double[] max = new double[lines.Length + 1];
            foreach (string line in lines)
            {
                string[] f = line.Split(' ');
                int k = int.Parse(f[0]);
                min[k] = Text.Number(f[1]);
                max[k] = Text.Number(f[2]);
            }
            return new RangeTransform(min, max);
        }
    }

    public static class Scaling
    {
        public static Problem Scale(RangeTransform range, Problem prob)
        {
            Node[][] x = prob.X.Select(range.Transform).ToArray();
            return new Problem(prob.Count, prob.Y, x, prob.MaxIndex);
        }
    }

    /// <summary>One binary decision of the one-against-one vote: positive votes for the first label.</summary>
    class Decision
    {
        public int First;
        public int Second;
        public double Rho;
        public List<double> Coef = new List<double>();
        public List<Node[]> Vectors = new List<Node[]>();
    }

    public class Model
    {
        internal double Gamma;
        internal double[] Labels;
        internal List<Decision> Decisions = new List<Decision>();

        /// <summary>exp(-gamma |x - z|^2) over rows sorted by index.</summary>
        internal static double Kernel(Node[] x, Node[] z, double gamma)
        {
            double sum = 0;
            int i = 0, j = 0;
            while (i < x.Length || j < z.Length)
            {
                double d;
                if (j >= z.Length || (i < x.Length && x[i].Index < z[j].Index))
                    d = x[i++].Value;
                else if (i >= x.Length || z[j].Index < x[i].Index)
                    d = z[j++].Value;
                else
                    d = x[i++].Value - z[j++].Value;
                sum += d * d;
            }
            return Math.Exp(-gamma * sum);
        }

        /// <summary>
        /// The model file uses this stub's own line format rather than LIBSVM's model format, so
        /// model files from this stub and from the library cannot be read by each other.
        /// </summary>
        public static void Write(string file, Model model)
        {
            List<string> lines = new List<string>();
            lines.Add("gamma " + Text.Of(model.Gamma));
            lines.Add("labels " + string.Join(" ", model.Labels.Select(Text.Of)));
            foreach (Decision d in model.Decisions)
            {
                lines.Add("pair " + d.First + " " + d.Second + " " + Text.Of(d.Rho) + " " + d.Coef.Count);
                for (int s = 0; s < d.Coef.Count; s++)
                    lines.Add(Text.Of(d.Coef[s]) + " " + string.Join(" ", d.Vectors[s].Select(n => n.Index + ":" + Text.Of(n.Value))));
            }
            File.WriteAllLines(file, lines);
        }

        public static Model Read(string file)
        {
            Model model = new Model();
            string[] lines = File.ReadAllLines(file);
            model.Gamma = Text.Number(lines[0].Split(' ')[1]);
            model.Labels = lines[1].Split(' ').Skip(1).Select(Text.Number).ToArray();
            for (int l = 2; l < lines.Length && lines[l].StartsWith("pair "); )
            {
                string[] f = lines[l++].Split(' ');
                Decision d = new Decision { First = int.Parse(f[1]), Second = int.Parse(f[2]), Rho = Text.Number(f[3]) };
                for (int s = int.Parse(f[4]); s > 0; s--)
                {
                    string[] v = lines[l++].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    d.Coef.Add(Text.Number(v[0]));
                    d.Vectors.Add(v.Skip(1).Select(p => p.Split(':')).Select(p => new Node(int.Parse(p[0]), Text.Number(p[1]))).ToArray());
                }
                model.Decisions.Add(d);
            }
            return model;
        }
    }

    public static class Training
    {
        /// <summary>One binary C-SVC for each pair of labels, in the order the labels first appear sorted.</summary>
        public static Model Train(Problem prob, Parameter param)
        {
            Model model = new Model();
            model.Gamma = param.Gamma > 0 ? param.Gamma : 1.0 / prob.MaxIndex;
            // Labels are sorted here, whereas LIBSVM orders classes by their first appearance in
            // the training data, so the pair order, the order of the decisions and which label
            // wins a tied vote can differ from the library.
            model.Labels = prob.Y.Distinct().OrderBy(l => l).ToArray();
            for (int a = 0; a < model.Labels.Length; a++)
                for (int b = a + 1; b < model.Labels.Length; b++)
                {
                    List<Node[]> rows = new List<Node[]>();
                    List<double> y = new List<double>();
                    for (int i = 0; i < prob.Count; i++)
                    {
                        if (prob.Y[i] == model.Labels[a]) { rows.Add(prob.X[i]); y.Add(1); }
                        else if (prob.Y[i] == model.Labels[b]) { rows.Add(prob.X[i]); y.Add(-1); }
                    }
                    Decision d = Solve(rows, y.ToArray(), param.C, model.Gamma, param.Eps);
                    d.First = a;
                    d.Second = b;
                    model.Decisions.Add(d);
                }
            return model;
        }

        /// <summary>
        /// SMO on the dual: minimise a'Qa/2 - e'a with 0 &lt;= a &lt;= C and y'a = 0, taking the maximal
        /// violating pair each step.
        /// </summary>
        static Decision Solve(List<Node[]> x, double[] y, double c, double gamma, double eps)
        {
            int n = y.Length;
            // The whole n-by-n kernel matrix is computed up front, whereas LIBSVM computes kernel
            // columns on demand through a bounded cache.
            double[,] k = new double[n, n];
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                    k[i, j] = Model.Kernel(x[i], x[j], gamma);
            double[] alpha = new double[n];
            double[] grad = Enumerable.Repeat(-1.0, n).ToArray();
            double up = 0, low = 0;
            for (int iter = 0; iter < 100000; iter++)
            {
                // The pair is chosen by first-order maximal violation alone, with no shrinking,
                // unlike LIBSVM's solver, which uses second-order working-set selection.
                int i = -1, j = -1;
                up = double.MinValue;
                low = double.MaxValue;
                for (int t = 0; t < n; t++)
                {
                    double v = -y[t] * grad[t];
                    bool inUp = y[t] > 0 ? alpha[t] < c : alpha[t] > 0;
                    bool inLow = y[t] > 0 ? alpha[t] > 0 : alpha[t] < c;
                    if (inUp && v > up) { up = v; i = t; }
                    if (inLow && v < low) { low = v; j = t; }
                }
                if (i < 0 || j < 0 || up - low < eps)
                    break;
                double curve = Math.Max(k[i, i] + k[j, j] - 2 * k[i, j], 1e-12);
                double step = (up - low) / curve;
                step = Math.Min(step, y[i] > 0 ? c - alpha[i] : alpha[i]);
                step = Math.Min(step, y[j] > 0 ? alpha[j] : c - alpha[j]);
                alpha[i] += y[i] * step;
                alpha[j] -= y[j] * step;
                for (int t = 0; t < n; t++)
                    grad[t] += y[t] * (k[t, i] * step - k[t, j] * step);
            }
            Decision d = new Decision();
            List<double> free = new List<double>();
            for (int t = 0; t < n; t++)
            {
                if (alpha[t] > 0 && alpha[t] < c)
                    free.Add(y[t] * grad[t]);
                if (alpha[t] > 0)
                {
                    d.Coef.Add(y[t] * alpha[t]);
                    d.Vectors.Add(x[t]);
                }
            }
            d.Rho = free.Count > 0 ? free.Average() : -(up + low) / 2;
            return d;
        }
    }

    public static class Prediction
    {
        /// <summary>The label with the most one-against-one votes; a tie goes to the lower label.</summary>
        public static double Predict(Model model, Node[] x)
        {
            int[] votes = new int[model.Labels.Length];
            foreach (Decision d in model.Decisions)
            {
                double sum = -d.Rho;
                for (int s = 0; s < d.Coef.Count; s++)
                    sum += d.Coef[s] * Model.Kernel(d.Vectors[s], x, model.Gamma);
                votes[sum > 0 ? d.First : d.Second]++;
            }
            return model.Labels[Array.IndexOf(votes, votes.Max())];
        }
    }
}
