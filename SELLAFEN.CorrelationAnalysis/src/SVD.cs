using MathNet.Numerics.LinearAlgebra;

namespace SELLAFEN.CorrelationAnalysis
{
    /// <summary>
    /// 奇异值分解 A = U·S·Vᵀ，S 为与 A 同形的对角阵
    /// </summary>
    public class SVD
    {
        private MathNet.Numerics.LinearAlgebra.Factorization.Svd<double> svd;

        public void SetMatrix(double[,] matrix)
        {
            svd = Matrix<double>.Build.DenseOfArray(matrix).Svd(true);
        }

        public double[,] GetU() { return svd.U.ToArray(); }

        public double[,] GetS() { return svd.W.ToArray(); }

        public double[,] GetV() { return svd.VT.Transpose().ToArray(); }
    }
}
