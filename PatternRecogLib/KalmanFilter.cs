using System;

namespace PatternRecogLib
{
    /// <summary>
    /// Two-state filter: xhat[0] is the angle, xhat[1] the gyro bias, since A subtracts dt times
    /// the bias and B adds the gyro rate times dt.
    /// </summary>
    public class KalmanFilter
    {
        /// <summary>
        /// Defaults match dt = 0.012; KalmanParameterSet overwrites them for another sample period.
        /// </summary>
        private float[] A=new float[4]{1.0F,-0.012F,0.0F,1.0F};
        private float[] B = new float[2] { 0.000072F, 0.012F };
        private float[] C = new float[2] { 1.0F, 0.0F };
        private float[] Sz = new float[1] { 0.3F };
        private float[] Sw = new float[4] { 0.005F, 0.005F, 0.005F, 0.005F };
        private float[] xhat = new float[2];
        private float[] P = new float[4] { 0.005F, 0.005F, 0.005F, 0.005F };
        private float[] u = new float[1];
        private float[] y = new float[1];
        public float LastAngle;
        public int LastQuadrant = 1;
        private int AddFlag=0;
        /// <summary>
        /// Noise covariances follow a constant-acceleration model, e.g. with dt 0.01 and acclnoise
        /// 0.2 Sw[0] = 0.04 * 1e-8 / 4 = 1e-10.
        /// </summary>
        public void KalmanParameterSet(float dt, float measnoise, float acclnoise)
        {
            A[1] = -dt;
            B[0] = dt * dt / 2;
            B[1] = dt;
            Sz[0] = measnoise * measnoise;
            Sw[0] = acclnoise * acclnoise * (float)Math.Pow(dt, 4) / 4;
            Sw[1] = acclnoise * acclnoise * (float)Math.Pow(dt, 3) / 2;
            Sw[2] = acclnoise * acclnoise * (float)Math.Pow(dt, 3) / 2;
            Sw[3] = acclnoise * acclnoise * (float)Math.Pow(dt, 2);
            // P restarts from the new process noise, discarding any previous covariance, so call
            // this before the first update.
            P = (float[])Sw.Clone();
        }
        public void KalmanParameterSet(float dt)
        {
           KalmanParameterSet(dt, 0.5F,0.2F);
        }
        /// <summary>
        /// When the previous angle is near -pi/2 (within 0.2 rad) and the new reading flips
        /// positive, pi is subtracted to keep the angle continuous; e.g. last -1.45, new 1.6 gives
        /// about -1.54.
        /// </summary>
        public float KalmanAngelCal(float lastdata,double thisdata)
        {
            if (lastdata < -Math.PI / 2 + 0.2 && thisdata > 0)
                return (float)(thisdata - Math.PI);
            return (float)thisdata;
        }
        /// <summary>
        /// Matrices are row-major flat arrays; SC must be a distinct array from SA and SB because
        /// it is zeroed before reading.
        /// </summary>
        private void matrix_multiply(float[] SA, float[] SB, int m, int p, int n, float[] SC)
        {	// Cmxn = Amxp * Bpxn
	        // Xij=∑Aik*Bkj; 0<=k<=p; 0<=i<=m; 0<=j<=n;
	        /* matrix dimension          m,  p, n   int     */
	        /* input data vector         *SA        float[] */
	        /* input parameter vector    *SB        float[] */
	        /* output parameter vector   *SC        float[] */
	        for (int i=0;i < m;i++)
	        {
		        for (int j=0;j < n;j++)
		        {
			        SC[n*i+j] = 0.0F;
			        for (int k=0;k < p;k++)
				        SC[n * i + j] = SC[n * i + j] + SA[p * i + k] * SB[n * k + j];
		        }
	        }
	        return;
        }
        private void matrix_addition(float[] SA, float[] SB, int m, int n, float[] SC)
        {	// Cmxn = Amxn + Bmxn
	        // Xij=Aij+Bij; 0<=i<m; 0<=j<n;
	        /* matrix dimension          m,  n      int     */
	        /* input data vector         *SA        float[] */
	        /* input parameter vector    *SB        float[] */
	        /* output parameter vector   *SC        float[] */ 
	        for (int i=0;i < m;i++)
	        	for (int j=0;j < n;j++)
			        SC[n*i+j] = SA[n*i+j] + SB[n * i + j];

	        return;
        }
        private void matrix_subtraction(float[] SA, float[] SB, int m, int n, float[] SC)
        {	// Cmxn = Amxn - Bmxn
	        // Xij=Aij-Bij; 0<=i<m; 0<=j<n;
	        /* matrix dimension          m,  n      int     */
	        /* input data vector         *SA        float[] */
	        /* input parameter vector    *SB        float[] */
	        /* output parameter vector   *SC        float[] */
	        for (int i = 0;i < m;i++)
		        for (int j = 0;j < n;j++)
			        SC[n * i + j] = SA[n * i + j] - SB[n * i + j];

	        return;
        }
        private void matrix_transpose(float[] SA, int m, int n, float[] SC)
        {  // Cnxm = transpose of Amxn
	        // Xji=Aij; 0<=i<m; 0<=j<n;
	        /* matrix dimension          m,  n      int     */
	        /* input data vector         *SA        float[] */
	        /* output parameter vector   *SC        float[] */
	        for (int i=0;i < m;i++)
		        for (int j=0;j < n;j++)
			        SC[m*j+i] = SA[n*i+j];
	
	        return;
        }
        /// <summary>
        /// Gauss-Jordan with partial pivoting; A is overwritten during elimination. Returns 0 when
        /// the running determinant product reaches zero, leaving AInverse partly computed.
        /// </summary>
        private int matrix_inversion(float[] A, int n, float[] AInverse)
        {	// AInverse = A(-1)=(Aji)/(|A|) , 0<=i<n; 0<=j<n;
	        /* matrix dimension          n==a       int       */
	        /* input data vector         *SA        float[]   */
	        /* output parameter vector   *SC        float[]   */
	        int i, j, k, l, u;
	        float d=1.0F, p=0.0F, q=0.0F;
	        float[] B;
	        B = new float[n * n];
	        for (i=0;i < n;i++)
	        {
		        for (j=0;j < n;j++)
		        {
			        AInverse[n*i+j] = 0.0F;
			        B[n*i+j] = A[n*i+j];
		        }
		        AInverse[n * i + i] = 1.0F;
	        }
	        for (j=0;j < n;j++)
	        {
		        k = j;
		        for (u=j;u < n;u++)
			        if (Math.Abs(A[n*u+j]) > Math.Abs(A[n * k + j])) k = u;
		        if (k != j)
		        {
			        for (l=0;l < n;l++)
			        {
				        p = AInverse[n*j+l]; AInverse[n*j+l] = AInverse[n*k+l]; AInverse[n*k+l] = p;
				        if (l >= j){p = A[n*j+l]; A[n*j+l] = A[n*k+l]; A[n*k+l] = p;}
			        };
		        };
		        q = A[n*j+j];
		        d *= q;
		        if (d == 0.0F)
			        return 0;
		        for (l=0;l < n;l++)
		        {
			        AInverse[n*j+l] = AInverse[n*j+l]/q;
			        if (l >= j) A[n*j+l] = A[n*j+l]/q;
		        };
		        for (u=0;u < n;u++)
		        {
			        if (u != j) p = A[n * u + j];
			        for (l=0;l < n;l++)
			        {
				        if (u != j)
				        {
					        AInverse[n*u+l] -= p*AInverse[n*j+l];
					        A[n*u+l] -= p*A[n*j+l];
				        };
			        };
		        };
	        };
	        return 1;
        }
        public float kalman_update(float gyroscope_rate,  float accelerometer_angle)
        {
	        /* define tmp variable for matrix computation */
	        float[] Ak; float[] akTxk; float[] ck; float[] CkT;
	        float[] CkPk; float[] CkPkIkT; float[] PkIkT; float[] IkTCkPkIkTC;
	        float[] IkTCkPkIkTCI; float[] IkTCkPkIkT; float[] accATxk; float[] akTxk1;
	        float[] Auk; float[] AxkPAu; float[] AxkPAuT; float[] AxkPAuTGP;
	        float[] AxkPAuTGPC; float[] APkAT; float[] APkATQ; float[] PAuTGPCP;
	        Ak = new float[4]; akTxk = new float[2];
	        ck = new float[1]; CkT = new float[2];
	        CkPk = new float[2]; CkPkIkT = new float[1];
	        PkIkT = new float[1]; IkTCkPkIkT = new float[4];
	        IkTCkPkIkTC = new float[4]; IkTCkPkIkTCI = new float[1];
	        accATxk = new float[1]; akTxk1 = new float[2];
	        Auk = new float[2]; AxkPAu = new float[4];
	        AxkPAuT = new float[2]; AxkPAuTGP = new float[2];
	        AxkPAuTGPC = new float[2]; APkAT = new float[4];
	        APkATQ = new float[4]; PAuTGPCP = new float[4];
	
	        // Stored in fields so the matrix helpers can treat them as 1x1 matrices.
	        u[0] = gyroscope_rate;	y[0] = accelerometer_angle;
	 
	        matrix_multiply(A,xhat, 2,2,1, akTxk); //Ak*Xk
	        matrix_multiply(B,u, 2,1,1, Auk); //Auk=B*u(k);
	        matrix_addition(akTxk,Auk, 2,1, akTxk1); //Ak*Xk+B*u(k);
	
	        matrix_multiply(C,xhat, 1,2,1,ck); //ckTxk
	        // Innovation: measured accelerometer angle minus predicted angle from the previous
	        // estimate.
	        matrix_subtraction(y,ck, 1,1, accATxk);

	        matrix_transpose(C, 1,2,CkT); //CkT
	        matrix_multiply(C,P, 1,2,2,CkPk); //CkPk
	        matrix_multiply(CkPk,CkT, 1,2,1, CkPkIkT); 
	        // Innovation variance C*P*C' + measurement noise; inverted below as a 1x1 matrix, so
	        // it must be non-zero.
	        matrix_addition(CkPkIkT,Sz, 1,1, PkIkT); //PkIkT

	        matrix_multiply(A,P, 2,2,2, AxkPAu); //AxkPk
	        matrix_multiply(AxkPAu,CkT, 2,2,1, AxkPAuT); //AxkPkCkT
	        matrix_inversion(PkIkT, 1, IkTCkPkIkTCI); //IkTCkPkIkTCI
	        // Gain A*P*C'*inv(S) is applied to the predicted state, a one-step predictor form
	        // rather than a separate correct step.
	        matrix_multiply(AxkPAuT, IkTCkPkIkTCI, 2, 1, 1, AxkPAuTGP); //GainPPart
	        matrix_multiply(AxkPAuTGP, accATxk, 2, 1, 1, AxkPAuTGPC); // AfterPPartCc
	        // xhat is overwritten only after every use of its old value above.
	        matrix_addition(akTxk1,AxkPAuTGPC, 2,1, xhat); //xhat(k+1|k)=Axk+Afa*ut+GPPCc

	        matrix_transpose(A, 2, 2, Ak); // AkT
	        matrix_multiply(AxkPAu, Ak, 2, 2, 2, APkAT); // APkA;
	        matrix_addition(APkAT, Sw, 2, 2, APkATQ); // APkAT+Qk
	        matrix_multiply(AxkPAuTGP, C, 2, 1, 2, IkTCkPkIkT); //PPartCKPkKT
	        matrix_multiply(IkTCkPkIkT, P, 2, 2, 2, PAuTGPCP); //PPartCKPkIKTPk
	        // Gain term is built as K*C*P*A', matching the A*P*A' + Q prediction it is subtracted
	        // from.
	        matrix_multiply(PAuTGPCP, Ak, 2, 2, 2, IkTCkPkIkTC); //PPartCKPkIKTPkA
	        matrix_subtraction(APkATQ,IkTCkPkIkTC, 2,2, P); //Pk+1

	        // Returns the filtered angle; the bias estimate stays in xhat[1] for the next call.
	        return xhat[0];
        }
    }
}
