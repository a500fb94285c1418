/*
 * A rectangular matrix of doubles with transpose, Gauss-Jordan inverse, minors, and matrix, scalar
 * and element-wise arithmetic. Each public method and operator returns a new Matrix and leaves its
 * operands unchanged, using the private Clone and SwapRows helpers where it needs a scratch copy;
 * only the indexer setter writes in place. Shape mismatches, a non-square inverse and a singular
 * pivot throw InvalidOperationException.
 */
using System;

namespace Algorithm
{
    /// <summary>
    /// Dense matrix of doubles, 0-based.
    /// </summary>
    public class Matrix
    {
        readonly double[,] data;

        public Matrix(int rows, int cols)
        {
            data = new double[rows, cols];
        }

        public int Rows
        {
            get { return data.GetLength(0); }
        }

        public int Cols
        {
            get { return data.GetLength(1); }
        }

        public double this[int row, int col]
        {
            get { return data[row, col]; }
            set { data[row, col] = value; }
        }

        public Matrix Transpose()
        {
            Matrix r = new Matrix(Cols, Rows);
            for (int i = 0; i < Rows; i++)
                for (int j = 0; j < Cols; j++)
                    r[j, i] = this[i, j];
            return r;
        }

        /// <summary>
        /// Inverse by Gauss-Jordan elimination with partial pivoting; throws on a singular matrix.
        /// </summary>
        public Matrix InvertGaussJordan()
        {
            int n = Rows;
            if (n != Cols)
            {
                throw new InvalidOperationException("matrix is not square");
            }
            // Elimination rewrites a, so it runs on a copy. inv starts as the identity and
            // receives every row operation applied to a, so it holds the inverse once a has become
            // the identity.
            Matrix a = Clone();
            Matrix inv = new Matrix(n, n);
            for (int i = 0; i < n; i++)
            {
                inv[i, i] = 1;
            }
            for (int c = 0; c < n; c++)
            {
                // Partial pivoting: p becomes the row at or below c with the largest absolute
                // entry in column c, and the earlier row wins ties. For column values 1, -3, 2, p
                // is c + 1.
                int p = c;
                for (int r = c + 1; r < n; r++)
                {
                    if (Math.Abs(a[r, c]) > Math.Abs(a[p, c]))
                    {
                        p = r;
                    }
                }
                // NaN is tested separately because every comparison with NaN is false, so a NaN
                // pivot would pass the magnitude test.
                if (Math.Abs(a[p, c]) < 1e-300 || double.IsNaN(a[p, c]))
                {
                    throw new InvalidOperationException("matrix is singular");
                }
                a.SwapRows(c, p);
                inv.SwapRows(c, p);
                // The pivot is held in d because a[c, c] turns into 1 partway through the division
                // loop.
                double d = a[c, c];
                for (int j = 0; j < n; j++)
                {
                    a[c, j] /= d;
                    inv[c, j] /= d;
                }
                // Column c is cleared in every other row, above as well as below the pivot, which
                // is what leaves a as the identity. f is read before the inner loop because a[r,
                // c] is set to 0 when j reaches c.
                for (int r = 0; r < n; r++)
                {
                    double f = a[r, c];
                    if (r == c || f == 0)
                    {
                        continue;
                    }
                    for (int j = 0; j < n; j++)
                    {
                        a[r, j] -= f * a[c, j];
                        inv[r, j] -= f * inv[c, j];
                    }
                }
            }
            return inv;
        }

        /// <summary>
        /// This matrix without row <paramref name="row"/> and column <paramref name="col"/>.
        /// </summary>
        public Matrix Submatrix(int row, int col)
        {
            // row and col must lie inside the matrix. ri and rj count only the kept rows and
            // columns, so removing row 1 and column 0 of a 3x3 keeps rows 0 and 2 and columns 1
            // and 2.
            Matrix r = new Matrix(Rows - 1, Cols - 1);
            for (int i = 0, ri = 0; i < Rows; i++)
            {
                if (i == row)
                {
                    continue;
                }
                for (int j = 0, rj = 0; j < Cols; j++)
                {
                    if (j != col)
                    {
                        r[ri, rj++] = this[i, j];
                    }
                }
                ri++;
            }
            return r;
        }

        Matrix Clone()
        {
            Matrix r = new Matrix(Rows, Cols);
            Array.Copy(data, r.data, data.Length);
            return r;
        }

        void SwapRows(int a, int b)
        {
            for (int j = 0; j < Cols; j++)
            {
                double t = this[a, j];
                this[a, j] = this[b, j];
                this[b, j] = t;
            }
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            if (a.Cols != b.Rows)
            {
                throw new InvalidOperationException("matrix sizes do not match");
            }
            Matrix r = new Matrix(a.Rows, b.Cols);
            // The i-k-j order reads each a[i, k] once and walks a whole row of b per step, adding
            // into r, which starts at 0. A 2x3 times a 3x4 gives a 2x4.
            for (int i = 0; i < a.Rows; i++)
                for (int k = 0; k < a.Cols; k++)
                {
                    double v = a[i, k];
                    for (int j = 0; j < b.Cols; j++)
                        r[i, j] += v * b[k, j];
                }
            return r;
        }

        public static Matrix operator *(Matrix a, double s)
        {
            Matrix r = a.Clone();
            for (int i = 0; i < a.Rows; i++)
                for (int j = 0; j < a.Cols; j++)
                    r[i, j] *= s;
            return r;
        }

        public static Matrix operator +(Matrix a, Matrix b)
        {
            return Combine(a, b, 1);
        }

        public static Matrix operator -(Matrix a, Matrix b)
        {
            return Combine(a, b, -1);
        }

        static Matrix Combine(Matrix a, Matrix b, double sign)
        {
            if (a.Rows != b.Rows || a.Cols != b.Cols)
            {
                throw new InvalidOperationException("matrix sizes do not match");
            }
            Matrix r = a.Clone();
            for (int i = 0; i < a.Rows; i++)
                for (int j = 0; j < a.Cols; j++)
                    r[i, j] += sign * b[i, j];
            return r;
        }
    }
}
