namespace SELLAFEN.CorrelationAnalysis
{
    public class ADFTest
    {
        /// <summary>
        /// Finds the rows of column 0 that bracket x; the column must be sorted ascending. Values
        /// outside the range clamp both indices to the nearest end, and an exact match returns the
        /// same index twice. Indices come back as doubles through ref.
        /// </summary>
        public void GetNeigbourIndices(double[,] inArr, double x, ref double lowerX, ref double upperX)
        {
            long n = inArr.GetLength(0);

            if (x <= inArr[0, 0])
            {
                lowerX = 0;
                upperX = 0;
            }
            else if (x >= inArr[n - 1, 0])
            {
                lowerX = n - 1;
                upperX = n - 1;
            }
            else
            {
                //go thru the array and find neighbours and return lower index 
                for (long i = 1; i < n; i++)
                {
                    if (x < inArr[i, 0])
                    {
                        lowerX = i - 1;
                        upperX = i;
                        break;
                    }
                    else if (x == inArr[i, 0])
                    {
                        lowerX = i;
                        upperX = i;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Augmented Dickey-Fuller regression of the first differences on a constant, the lagged
        /// level, a time trend and k lagged differences. Returns tau, an interpolated confidence
        /// level, and k. The series needs more than k + 1 points.
        /// </summary>
        public double[] adfTest(double[,] x, int k = 0)
        {
            MatrixModule m = new MatrixModule();

            int n = x.GetLength(0); //number of points in x
            int neq = k + 1;

            int dxyrow = 3 + (neq - 1);
            int dxycol = n - neq;

            // One regression row per usable difference. For example, n = 100 and k = 2 give 97
            // rows and 5 columns.
            double[,] dxy = new double[dxycol, dxyrow];
            double[,] dy = new double[dxycol, 1];

            double[] dx = new double[n - 1];
            for (int i = 0; i < n - 1; i++)
                dx[i] = x[i + 1, 0] - x[i, 0];

            for (int i = 0; i < dxycol; i++) //row
            {
                dy[i, 0] = dx[neq + i - 1]; //shift dxy by one lag and populate the test array

                dxy[i, 0] = 1; //populate the constant vector
                dxy[i, 1] = x[neq + i - 1, 0]; //lag 1 of the data series
                dxy[i, 2] = neq + i; //time trend vector (starting at 1 and increasing). Note the trend vector has to be increasing smoothly }
                for (int j = 1; j < neq; j++) //populate the rest of auto-regressive lags
                    dxy[i, j + 2] = dx[neq + i - j - 1]; //also shift by one lag
            }

            //run the regressions
            double[,] b = m.OLS(dxy, dy); //beta
            // The index-1 coefficient is the lagged level; tau is that coefficient divided by its
            // standard error.
            double[,] se = m.OLSError(dxy, dy, b); //errors

            //calculate ADF test statistics and related parameters
            double tau = b[1, 0] / se[1, 0]; //Test-statistic tau

            //build array of confidence levels

            double[,] conframework = new double[1, 8] {{0.01, // 99% confidence
                    0.025, //97.5% confidence
                    0.05, //95% confidence
                    0.10,  //90% confidence
                    0.90,  //10% confidence
                    0.95,  //5% confidence
                    0.975, //2.5% confidence
                    0.99   //1% confidence
                }};
            //build array with sample sizes

            double[,] samplesize = new double[6, 1] {{25},
                {50},
                {100},
                {250},
                {500},
                {10000}   // this is however an asymptotic framework
            };

            //build table of critical values
            //row corresponds to row sizes, as built above
            //columns correspond to confidence, as built above

            double[,] ct = new double[6, 8]{{ -4.38, -3.95, -3.60, -3.24, -1.14, -0.80, -0.50, -0.15},//T=25
                { -4.15 , -3.80, -3.50, -3.18, -1.19, -0.87, -0.58, -0.24 }, //T=50
                { -4.04, -3.73, -3.45, -3.15, -1.22, -0.90, -0.62, -0.28 }, //T=100
                { -3.99, -3.69, -3.43, -3.13, -1.23, -0.92, -0.64, -0.31 }, //T=250
                { -3.98, -3.68, -3.42, -3.13, -1.24, -0.93, -0.65, -0.32 }, //T=500
                { -3.96, -3.66, -3.41, -3.12, -1.25, -0.94, -0.66, -0.33 }    //T=10000 asymptotic
              };

            double x1, x2, y1;

            // The sample size used in the table lookup is the number of regression rows minus one.
            y1 = dy.GetLength(0) - 1;

            double lowerY = 0, upperY = 0;
            // Picks the two tabulated sample sizes around the actual one. Below 25 the first row
            // is used; at or above 10000 the last row is used.
            GetNeigbourIndices(samplesize, y1, ref lowerY, ref upperY);

            //build critical values interpolation for sample size
            double[,] ctinterp = new double[8, 1];
            for (int k1 = 0; k1 < ctinterp.GetLength(0); k1++)
            {
                if (lowerY == upperY) //means no interpolation needed
                {
                    ctinterp[k1, 0] = ct[(int)lowerY, k1];
                }
                else //interpolate
                {
                    y1 = dy.GetLength(0) - 1;

                    x1 = samplesize[(int)lowerY, 0];
                    x2 = samplesize[(int)upperY, 0];

                    double y11 = ct[(int)lowerY, k1];
                    double y2 = ct[(int)upperY, k1];
                    // Linear interpolation between rows. For example, a size of 75 lies halfway
                    // between 50 and 100, so the 1% column gives -4.15 + (0.11 × 0.5) = -4.095.
                    ctinterp[k1, 0] = y11 + (y2 - y11) * ((y1 - x1) / (x2 - x1));
                }
            }

            double x3, y3;

            y3 = tau;
            // The interpolated critical values rise across the columns, so tau can be located
            // among them to read off a confidence level.
            GetNeigbourIndices(ctinterp, y3, ref lowerY, ref upperY);

            //calculate confidence level
            double stauconf;
            if (lowerY == upperY /*This means that the value y is not inside the sample space*/)
            {
                // A tau below the first critical value gives 0.01; a tau above the last gives
                // 0.99.
                stauconf = conframework[0, (int)lowerY];
            }
            else //interpolate
            {
                x1 = ctinterp[(int)lowerY, 0];
                x2 = ctinterp[(int)upperY, 0];
                double y31 = conframework[0, (int)lowerY];
                double y32 = conframework[0, (int)upperY];
                x3 = tau;
                stauconf = y31 + (y32 - y31) * ((x3 - x1) / (x2 - x1));
            }

            double[] stats = { tau, stauconf, neq - 1 };

            return stats;
        }
    }
}
