/*
 * Holds SNR statistics tied to a degree threshold, with per-group values, sigmas and counts, and
 * saves and restores them through ISerializable. Writing stores every field under its own name.
 * Reading requires only degThreshold, snr1 and snr2, and tolerates the later entries being absent.
 */
using System;
using System.Runtime.Serialization;

namespace BRANOVO
{
    [Serializable()]
    public class SnrInfo : ISerializable
    {
        public byte degThreshold;     //按高度统计的门限值
        public double[] snr1 = new double[2];
        public float snr1Sigma;
        public double[] snr2 = new double[2];
        public float snr2Sigma;
        public int[] snrCount1 = new int[2];	//大于门限值的snr统计数量
        public int[] snrCount2 = new int[2];		//大于门限值的snr统计数量
        public double[] snr3 = new double[2];
        public float snr3Sigma;
        public int[] snrCount3 = new int[3];	//大于门限值的snr统计数量

        #region Serializable
        /// <summary>
        /// The parameterless constructor is the one that sets the threshold to 30.
        /// </summary>
        public SnrInfo() 
        {
            this.degThreshold = 30;	//混合门限值为30 
        }
        #endregion

        #region implement ISerializable contract
        /// <summary>
        /// Field initializers run before this body, so a field that is not restored keeps its
        /// zeroed array or zero. If one later entry is missing, the catch ends reading at that
        /// point and every field after it also keeps its default.
        /// </summary>
        public SnrInfo(SerializationInfo info, StreamingContext ctxt)
        {  
            // These three reads sit outside the try, so a missing entry here throws and
            // deserialization fails.
            this.degThreshold = info.GetByte("degThreshold");
            this.snr1 = (double[])info.GetValue("snr1", typeof(double[]));
            this.snr2 = (double[])info.GetValue("snr2", typeof(double[]));
            try {
                this.snrCount1 = (int[])info.GetValue("snrCount1", typeof(int[]));
                this.snrCount2 = (int[])info.GetValue("snrCount2", typeof(int[]));
                this.snr1Sigma = info.GetSingle("snr1Sigma");
                this.snr2Sigma = info.GetSingle("snr2Sigma");
                this.snr3 = (double[])info.GetValue("snr3", typeof(double[]));
                this.snrCount3 = (int[])info.GetValue("snrCount3", typeof(int[]));
                this.snr3Sigma = info.GetSingle("snr3Sigma");
            }//防止出现异常值
            catch(Exception){}
        }
        
        /// <summary>
        /// The names written here must match the names read in the constructor above.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("degThreshold", this.degThreshold);
            info.AddValue("snr1", this.snr1);
            info.AddValue("snr1Sigma", this.snr1Sigma);
            info.AddValue("snr2", this.snr2);
            info.AddValue("snr2Sigma", this.snr2Sigma);
            info.AddValue("snrCount1", this.snrCount1);
            info.AddValue("snrCount2", this.snrCount2);
            info.AddValue("snr3", this.snr3);
            info.AddValue("snr3Sigma", this.snr3Sigma);
            info.AddValue("snrCount3", this.snrCount3);
        }
        #endregion
    }
}
