/*
 * Fits a weighted linear least-squares model and exposes the fit statistics through read-only
 * properties. Regress builds the normal equations from the regressors and weights, inverts them in
 * place with SymmetricMatrixInvert, and solves for the coefficients. It then fills the fitted
 * values, residuals, R², F statistic, standard deviation and coefficient covariance matrix. The
 * properties return whatever the last Regress call left, so they are null or zero before the first
 * call, and a failed call can leave a mix of new and earlier results.
 */
using System;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.RoomData.Forms.ChartParser
{
    public class LinearRegressionn
    {
        /// <summary>
        /// Normal matrix X·W·Xᵀ, overwritten by its inverse and then scaled into the coefficient
        /// covariance matrix.
        /// </summary>
        private double[,] V;
        public double[] C;
        public double[] SEC;
        private double RYSQ;
        private double SDV;
        private double FReg;
        private double[] Ycalc;
        private double[] DY;
        public double FisherF
        {
            get { return FReg; }
        }
        public double CorrelationCoefficient
        {
            // Holds 1 − weighted residual sum of squares / weighted total sum of squares, which is
            // the coefficient of determination.
            get { return RYSQ; }
        }
        public double StandardDeviation
        {
            get { return SDV; }
        }
        public double[] CalculatedValues
        {
            get { return Ycalc; }
        }
        public double[] Residuals
        {
            get { return DY; }
        }
        public double[] Coefficients
        {
            get { return C; }
        }
        public double[] CoefficientsStandardError
        {
            get { return SEC; }
        }
        public double[,] VarianceMatrix
        {
            get { return V; }
        }
        /// <summary>
        /// X is laid out as X[regressor, observation], so there are C = X.Length / N regressors,
        /// and W needs one weight per observation. Returns false when N ≤ C (no degrees of freedom
        /// left) or when the normal matrix is singular.
        /// </summary>
        public bool Regress(double[] Y, double[,] X, double[] W)
        {
            int N = Y.Length; 
            int C = X.Length/N; 
            int NF = N - C;
            Ycalc =new double[N];
            DY =new double[N];
            if ( NF < 1 )  
                return false;
            int i, j, k;
            V = new double[C, C];
            // The local int C hides the field of the same name, so the coefficient array is
            // written through this.C.
            this.C = new double[C];
            this.SEC = new double[C];
            double[] D = new double[C];
            for (i = 0; i < C; i++)
                for (j = 0; j < C; j++)
                    V[i, j] = 0.0;
            for (i = 0; i < C; i++)
            {
                for (j = 0; j < C; j++)
                {
                      V[i, j] = 0.0;
                      for (k = 0; k < N; k++)
                          V[i, j] += W[k] * X[i, k] * X[j, k];
                }
                D[i] = 0.0;
                for (j = 0; j < N; j++)
                    D[i] += W[j] * X[i, j] * Y[j];
            }
            // On success V holds the inverse, and the loop below solves for the coefficients as
            // V⁻¹·(X·W·Y).
            if (!SymmetricMatrixInvert(V))
                return false;
            for (i = 0; i < C; i++)
            {
                this.C[i] = 0.0;
                for (j = 0; j < C; j++)
                    this.C[i] += V[i, j] * D[j];
            }
			
            double DYPOW = 0.0, Y2 = 0.0, SDX = 0.0, WYSUM = 0.0;
            for (i = 0; i < N; i++)
            {
                Y2 += W[i] * Y[i];
                WYSUM += W[i];
            }
            Y2 /= WYSUM;
            for (i = 0; i < N; i++)
            {
                Ycalc[i] = 0.0;
                for (j = 0; j < C; j++)
                    Ycalc[i] += this.C[j] * X[j, i];
                DY[i] = Ycalc[i] - Y[i];
                SDX += W[i] * (Y[i] - Y2) * (Y[i] - Y2);
                DYPOW += W[i] * DY[i] * DY[i];
            }
            double DYDYN = DYPOW / NF;
            this.RYSQ = 1.0 - (DYPOW / SDX);
            // As R² approaches 1, 1 − R² approaches zero, so F is capped at 9999999 once R²
            // reaches 0.9999999. Otherwise, for example, R² = 0.9, NF = 3 and C = 2 give
            // 0.9/0.1·3/1 = 27.
            this.FReg = 9999999.0;
            if (RYSQ < 0.9999999)
                this.FReg = RYSQ / (1.0 - RYSQ) * NF / (C - 1);
            this.SDV = Math.Sqrt(DYDYN);
            // Scaling the inverse by the residual variance DYDYN gives the covariance matrix, and
            // the square roots of its diagonal are the coefficient standard errors.
            for (i = 0; i < C; i++)
            {
                for (j = 0; j < C; j++)
                    V[i, j] *= DYDYN;
                this.SEC[i] = Math.Sqrt(V[i, i]);
            }
            return true;
        }
        /// <summary>
        /// Inverts a square matrix in place by pivoting on the largest unused diagonal entry on
        /// each pass, updating only the upper triangle. Returns false, with V already partly
        /// changed, when every remaining pivot is zero.
        /// </summary>
        public bool SymmetricMatrixInvert(double[,] V)
        {
            int n = (int)Math.Sqrt(V.Length);
            int i, ix;
            int j, k;
            double[] A1 = new double[n];
            double[] BB = new double[n];
            double[] D = new double[n];
            double B, R;
            for (i = 0; i < n; i++)
               D[i] = 1.0;
            ix = 0;
            for (i = 0; i < n; i++)
            {
                B = 0.0;
                for (j = 0; j < n; j++)
                {
                    R = Math.Abs(V[j, j]);
                    if (R > B && D[j] != 0.0)
                    {
                        B = R;
                        ix = j;
                    }
                }
                if (B == 0.0)
                    return false;
                D[ix] = 0.0;
                BB[ix] = 1.0 / V[ix, ix];
                A1[ix] = 1.0;
                V[ix, ix] = 0.0;
                if (ix != 0)
                    for (j = 0; j < ix; j++)
                    {
                        A1[j] = V[j, ix];
                        if (D[j] == 0.0)
                            BB[j] = V[j, ix] * BB[ix];
                        else
                            BB[j] = -V[j, ix] * BB[ix];
                        V[j, ix] = 0.0;
                    }
                if (ix + 1 < n)
                    for (j = ix + 1; j < n; j++)
                    {
                        if (D[j] != 0.0)
                            A1[j] = V[ix, j];
                        else
                            A1[j] = -V[ix, j];
                        BB[j] = -V[ix, j] * BB[ix];
                        V[ix, j] = 0.0;
                    }
                
                for (j = 0; j < n; j++)
                    for (k = j; k < n; k++)
                        V[j, k] = V[j, k] + A1[j] * BB[k];
            }
            
            // Mirrors the upper triangle into the lower one; for n = 3 it sets V[2,0], V[2,1] and
            // then V[1,0].
            i = n;
            j = n -1;
            for (k = 1; k < n; k++)
            {
                i--;
                j--;
                for (int t = 0; t <= j; t++)
                    V[i,t] = V[t,i];
            }
            return true;
        }
        public double RunTest(double[] X)
        {
            // Counts positive values, zero-or-negative values and sign runs. A zero never starts a
            // run because its product with a neighbour is 0, and an empty array fails at X[0].
            int RUN = 1;
            int n1 = 0, n2 = 0;
            if (X[0] > 0)
                n1 = 1;
            else
                n2 = 1;
            for (int t = 1; t < X.Length; t++)
            {
                if (X[t] > 0)
                    n1++;
                else
                    n2++;
                if (X[t] * X[t - 1] < 0)
                    RUN++;
            }
            return 1.0;
        }
    }
}
