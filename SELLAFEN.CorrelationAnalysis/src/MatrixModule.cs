/*
 * Provides matrix arithmetic on double[,] arrays, with vectors held as n×1 arrays, and builds
 * ordinary least squares on top of it. The element-wise helpers allocate a new array of x's shape
 * and leave their inputs unchanged. MMYMULTIPLY forms matrix products and returns null on a
 * dimension mismatch. MYMATRIXINVERSE builds an inverse from the SVD factors as V·S⁻¹·Uᵀ. OLS
 * solves the normal equations with that inverse, and OLSError turns the residuals of a given beta
 * into per-coefficient standard errors.
 */
using System;

namespace SELLAFEN.CorrelationAnalysis
{
    public class MatrixModule
    {
        /// <summary>
        /// Searches only column 0, which it expects in ascending order; an empty array throws on
        /// the first access. At or beyond either end, both outputs are 1 or rows. Inside, they are
        /// the zero-based indices bracketing x. For column [1,3,5]: x=0 gives 1,1; x=6 gives 3,3;
        /// x=4 gives 1,2; x=3 gives 1,1.
        /// </summary>
        public void GetNeigbourIndices(double[,] inArr, double x, ref double lowerX, ref double upperX)
        {
            long rows = inArr.GetLength(0);
            long i;
            if (x <= inArr[0, 0])
            {
                lowerX = 1;
                upperX = 1;
            }
            else if (x >= inArr[(rows - 1), 0])
            {
                lowerX = rows;
                upperX = rows;
            }
            else
            {
                for (i = 1; (i <= (rows - 1)); i++)
                {
                    if (x < inArr[i, 0])
                    {
                        lowerX = i - 1;
                        upperX = i;
                        return;
                    }

                    else if (x == inArr[i, 0])
                    {
                        lowerX = i;
                        upperX = i;
                        return;
                    }
                }
            }
        }

        public double MDOTPRODUCT(double[,] x, double[,] y)
        {
            double retVal = 0;
            // Both inputs must be single-column. The non-short-circuit | still evaluates both
            // sides, and any wider input yields 0.
            if (x.GetLength(1) > 1 | y.GetLength(1) > 1)
            {
                return 0;
            }
            // The loop runs over x's rows, so y needs at least as many. For example, [1,2]·[3,4]
            // gives 1·3+2·4 = 11.
            for (int i = 0; i < x.GetLength(0); i++)
            {
                retVal = retVal + x[i, 0] * y[i, 0];
            }
            return retVal;
        }

        public double[,] MELEMENTSABS(double[,] x)
        {
            int rows;
            int cols;
            double[,] Arr;
            int cnt1, cnt2;

            rows = x.GetLength(0);
            cols = x.GetLength(1);

            Arr = new double[rows, cols];

            cnt1 = 0;
            while (cnt1 < rows)
            {
                cnt2 = 0;
                while (cnt2 < cols)
                {
                    Arr[cnt1, cnt2] = Math.Abs(x[cnt1, cnt2]);
                    cnt2 = cnt2 + 1;
                }
                cnt1 = cnt1 + 1;
            }

            return Arr;
        }

        public double[,] MELEMENTSADD(double[,] x, double[,] y)
        {
            int rows;
            int cols;
            double[,] Arr;
            int cnt1, cnt2;

            // The shape comes from x alone, so y must be at least as large; any extra cells in y
            // are ignored. MELEMENTSMULT and MELEMENTSDIVIDE follow the same rule.
            rows = x.GetLength(0);
            cols = x.GetLength(1);

            Arr = new double[rows, cols];

            for (cnt1 = 0; cnt1 < rows; cnt1++)
            {
                for (cnt2 = 0; cnt2 < cols; cnt2++)
                {
                    Arr[cnt1, cnt2] = (x[cnt1, cnt2] + y[cnt1, cnt2]);
                }
            }

            return Arr;
        }

        public double[,] MELEMENTSMULT(double[,] x, double[,] y)
        {
            int rows;
            int cols;
            double[,] Arr;
            int cnt1, cnt2;

            rows = x.GetLength(0);
            cols = x.GetLength(1);

            Arr = new double[rows, cols];

            for (cnt1 = 0; cnt1 < rows; cnt1++)
            {
                for (cnt2 = 0; cnt2 < cols; cnt2++)
                {
                    Arr[cnt1, cnt2] = x[cnt1, cnt2] * y[cnt1, cnt2];
                }
            }

            return Arr;
        }

        public double[,] MELEMENTSDIVIDE(double[,] x, double[,] y)
        {
            int rows;
            int cols;
            double[,] Arr;
            int cnt1, cnt2;

            rows = x.GetLength(0);
            cols = x.GetLength(1);

            Arr = new double[rows, cols];

            for (cnt1 = 0; cnt1 < rows; cnt1++)
            {
                for (cnt2 = 0; cnt2 < cols; cnt2++)
                {
                    // Double division does not throw: 1/0 gives Infinity and 0/0 gives NaN.
                    Arr[cnt1, cnt2] = x[cnt1, cnt2] / y[cnt1, cnt2];
                }
            }

            return Arr;
        }

        public double[,] MPOWER(double[,] x, double val)
        {
            int rows;
            int cols;
            double[,] Arr;
            int cnt1, cnt2;

            rows = x.GetLength(0);
            cols = x.GetLength(1);

            Arr = new double[rows, cols];

            for (cnt1 = 0; cnt1 < rows; cnt1++)
            {
                for (cnt2 = 0; cnt2 < cols; cnt2++)
                {
                    // Math.Pow of a negative base with a fractional power, such as -4 to the 0.5,
                    // gives NaN.
                    Arr[cnt1, cnt2] = Math.Pow(x[cnt1, cnt2], val);
                }
            }

            return Arr;
        }

        public double[,] MMULTIPLYVALUE(double[,] x, double y)
        {
            int rows;
            int cols;
            double[,] Arr;
            int cnt1, cnt2;

            rows = x.GetLength(0);
            cols = x.GetLength(1);

            Arr = new double[rows, cols];

            for (cnt1 = 0; cnt1 < rows; cnt1++)
            {
                for (cnt2 = 0; cnt2 < cols; cnt2++)
                {
                    Arr[cnt1, cnt2] = x[cnt1, cnt2] * y;
                }
            }

            return Arr;
        }

        public double[,] MADDVALUE(double[,] x, double y)
        {
            int rows;
            int cols;
            double[,] Arr;
            int cnt1, cnt2;

            rows = x.GetLength(0);
            cols = x.GetLength(1);

            Arr = new double[rows, cols];

            for (cnt1 = 0; cnt1 < rows; cnt1++)
            {
                for (cnt2 = 0; cnt2 < cols; cnt2++)
                {
                    Arr[cnt1, cnt2] = x[cnt1, cnt2] + y;
                }
            }

            return Arr;
        }

        public double[,] Diagonal(double[,] x)
        {
            // Reads x[i,i] for each row, so x needs at least as many columns as rows. The result
            // is a rows×1 column.
            int rows = x.GetLength(0);
            double[,] vector = new double[rows, 1];
            int cnt1 = 0;
            for (cnt1 = 0; cnt1 < rows; cnt1++)
            {
                vector[cnt1, 0] = x[cnt1, cnt1];
            }
            return vector;
        }

        public double[,] MTRANSPOSE(double[,] x)
        {
            int rows;
            int cols;

            double[,] Arr;
            int i, j;

            rows = x.GetLength(0);
            cols = x.GetLength(1);

            // Rows and columns swap, so a 2×3 input gives a 3×2 result with Arr[i,j] = x[j,i].
            Arr = new double[cols, rows];

            for (i = 0; i < cols; i++)
            {
                for (j = 0; j < rows; j++)
                {
                    Arr[i, j] = x[j, i];
                }
            }

            return Arr;
        }

        public double[,] zeros(long rows, long cols)
        {
            double[,] Mat = new double[rows, cols];
            for (long i = 0; i < rows; i++)
            {
                for (long j = 0; j < cols; j++)
                {
                    Mat[i, j] = 0;
                }
            }
            return Mat;
        }


        public double[,] MMYMULTIPLY(double[,] x, double[,] y)
        {
            double[,] vRetval;
            int Arr1Rows;
            int Arr2Cols;
            double Sum;
            int j, k;

            // Only inner dimensions are checked. For example, a 2×3 times a 3×1 gives a 2×1
            // result, and a mismatch returns null.
            if (x.GetLength(1) != y.GetLength(0))
            {
                return null;
            }

            Arr1Rows = x.GetLength(0);
            Arr2Cols = y.GetLength(1);

            vRetval = new double[Arr1Rows, Arr2Cols];

            for (int i = 0; i < vRetval.GetLength(0); i++)
            {
                for (j = 0; j < vRetval.GetLength(1); j++)
                {
                    Sum = 0;
                    for (k = 0; k < x.GetLength(1); k++)
                    {
                        Sum = Sum + x[i, k] * y[k, j];
                    }
                    vRetval[i, j] = Sum;
                }
            }
            return vRetval;
        }

        public double[,] MYMATRIXINVERSE(double[,] xMat)
        {
            double[,] retMat;
            // dum is the same array as xMat, not a copy.
            double[,] dum = xMat;

            SVD svdMat = new SVD();
            svdMat.SetMatrix(dum);
            double[,] U = svdMat.GetU();
            double[,] S = svdMat.GetS();
            double[,] V = svdMat.GetV();
            int i;

            double[,] newS = this.zeros(S.GetLength(0), S.GetLength(1));

            // Zero singular values are replaced with 1e-16, so their reciprocal is 1e16 rather
            // than Infinity. A diagonal of [2,0] becomes [0.5,1e16] in newS. This writes into the
            // S array returned by the SVD.
            for (i = 0; i < xMat.GetLength(0); i++)
            {
                if (S[i, i] == 0)
                {
                    S[i, i] = 0.0000000000000001;
                }
                newS[i, i] = 1 / S[i, i];
            }

            retMat = MMYMULTIPLY(MMYMULTIPLY(V, newS), MTRANSPOSE(U));

            return retMat;
        }

        public double[,] OLSError(double[,] xMat, double[,] yMat, double[,] beta)
        {
            // The residuals are y plus -1 times Xβ, that is, y − Xβ.
            double[,] vResMat = MELEMENTSADD(yMat, MMULTIPLYVALUE(MMYMULTIPLY(xMat, beta), -1));
            // An n×1 residual column gives a 1×1 product holding the residual sum of squares.
            double[,] resTMat = MMYMULTIPLY(MTRANSPOSE(vResMat), vResMat);
            // This is n rows minus k columns of X. When n equals k, the division below gives
            // Infinity or NaN.
            int rank = xMat.GetLength(0) - (xMat.GetLength(1));
            double vsigma2 = resTMat[0, 0] / rank;
            double[,] xTxMatInv = MYMATRIXINVERSE(MMYMULTIPLY(MTRANSPOSE(xMat), xMat));
            // Scales (XᵀX)⁻¹ by sigma², takes its diagonal and square-roots each entry, giving a
            // k×1 column. For example, with n=10, k=2 and RSS=16, sigma² is 2 and each entry is
            // sqrt(2·dᵢ).
            double[,] vCovBetaMat = MPOWER(Diagonal(MMULTIPLYVALUE(xTxMatInv, vsigma2)), 0.5);
            return vCovBetaMat;
        }

        public double[,] OLS(double[,] xMat, double[,] yMat)
        {
            double[,] xMatT = MTRANSPOSE(xMat);
            // This is beta = (XᵀX)⁻¹Xᵀy, a k×1 column for an n×k X and an n×1 y. For example, with
            // X rows [1,1],[1,2],[1,3] and y = [2,4,6], XᵀX is [[3,6],[6,14]] and Xᵀy is [12,28],
            // which gives beta = [0,2].
            double[,] beta = MMYMULTIPLY(MMYMULTIPLY(MYMATRIXINVERSE(MMYMULTIPLY(xMatT, xMat)), xMatT), yMat);
            return beta;
        }
    }
}
