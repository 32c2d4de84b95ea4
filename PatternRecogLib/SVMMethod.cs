/*
 * Collects 200-value feature vectors, labels each with the current action ID, trains an SVM
 * classifier on them and predicts the action for a new vector. Values go one at a time into a
 * single buffer, and AddOneBuffToTotalBuff stores that buffer with CurrentActionID as its label.
 * TrainHandRecogSVMModel scales all stored samples and trains. Prediction scales the same buffer
 * with the range from training or loading, and writes the predicted label back into
 * CurrentActionID.
 */
using SVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PatternRecogLib
{
    public class SVMMethod
    {
        SVM.Model myHandRecogmodel;
        SVM.RangeTransform range;
        List<SVM.Node[]> MyHandRecogBuff = new List<SVM.Node[]>();
        List<double> myHandRecogKind;
        public List<double> MyHandRecogKind
        {
            get { return myHandRecogKind; }
            set { myHandRecogKind = value; }
        } 
        /// <summary>
        /// Entries stay null until MyHandRecogOneBuffInit fills them with zero-valued nodes
        /// numbered 1 to 200.
        /// </summary>
        public SVM.Node[] MyHandRecogOneBuff = new Node[200];
        public int MyHandRecogOneBuffFlag = 0;
        int currentActionID;
        public int CurrentActionID
        {
            get { return currentActionID; }
            set { currentActionID = value; }
        }
        SVM.Parameter myHandRecogParam = new SVM.Parameter();
        //SVM要求数据样本集为一个二维的分类数据集
        public SVMMethod()
        {
            MyHandRecogKind = new List<double>();
        }
        public void AddNodeToMyHandRecogOneBuff(float data)
        {
            // Fills indices 0..199 (features 1..200); values past the 200th are silently dropped.
            if (MyHandRecogOneBuffFlag < 200)
            {
                MyHandRecogOneBuff[MyHandRecogOneBuffFlag] = new SVM.Node(MyHandRecogOneBuffFlag + 1, data);
                MyHandRecogOneBuffFlag++;
            }
        }
        public void AddOneBuffToTotalBuff()
        {
            // The array reference itself is stored, so MyHandRecogOneBuffInit must supply a new
            // buffer before the next sample is filled, or this entry changes with it.
            MyHandRecogBuff.Add(MyHandRecogOneBuff);
            MyHandRecogKind.Add(CurrentActionID);
        }
        public void TrainHandRecogSVMModel()
        {
            // Labels and vectors are parallel lists indexed alike; 200 is the feature dimension.
            SVM.Problem p = new Problem(MyHandRecogBuff.Count, MyHandRecogKind.ToArray(), MyHandRecogBuff.ToArray(), 200);
            // The scaling range comes from the training data and must be applied unchanged at
            // prediction, so it is saved and loaded with the model.
            range = SVM.RangeTransform.Compute(p);
            p = SVM.Scaling.Scale(range, p);
            myHandRecogmodel = SVM.Training.Train(p, myHandRecogParam);
        }
        public bool HandRecogSVMPredict()
        {
            // A null range means no model has been trained or loaded, since both paths set the
            // range together with the model.
            if (range == null)
            {
                return false;
            }
            else
            {
                MyHandRecogOneBuff = range.Transform(MyHandRecogOneBuff);
                // Predict returns the label as a double; it is cast back to the int the labels
                // were added from.
                CurrentActionID = (int)SVM.Prediction.Predict(myHandRecogmodel, MyHandRecogOneBuff);
                return true;
            }
        }
        public void MyHandRecogOneBuffInit()
        {
            MyHandRecogOneBuff = new Node[200];
            for (int i = 0; i < 200; i++)
            {
                MyHandRecogOneBuff[i] = new SVM.Node(i + 1, 0);
            }
            MyHandRecogOneBuffFlag = 0;
        }
        public bool SaveSVMModel(string name)
        {
            if (myHandRecogmodel == null)
            {
                return false;
            }
            try
            {
                // The SVMLib folder under the startup path holds the pair as name + "Model.txt"
                // and name + "Range.txt", which LoadSVMModel reads back.
                SVM.Model.Write(Application.StartupPath + "\\SVMLib\\" + name + "Model.txt", myHandRecogmodel);
                SVM.RangeTransform.Write(Application.StartupPath + "\\SVMLib\\" + name + "Range.txt", range);

                return true;
            }
            catch
            {
                return false;
            }
        }
        public bool LoadSVMModel(string name)
        {
            try
            {
                // The model is kept only once its range has been read too, so the two stay a pair.
                SVM.Model loadedModel = SVM.Model.Read(Application.StartupPath + "\\SVMLib\\" + name + "Model.txt");
                range = SVM.RangeTransform.Read(Application.StartupPath + "\\SVMLib\\" + name + "Range.txt");
                myHandRecogmodel = loadedModel;
            }
            catch
            {
                return false;
            }
            return true;

        }
        public void ClearAllSVMModel()
        {
            MyHandRecogBuff.Clear();
            MyHandRecogKind.Clear();
            // Only stored samples and labels are removed; the current buffer keeps its values
            // until reinitialised.
            MyHandRecogOneBuffFlag = 0;
            CurrentActionID = 0;
        }
    }
}
