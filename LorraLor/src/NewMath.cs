/*
 * Turns four receiver counts into a screen position in pixels. SetSetting reads sizes, offsets and
 * the model type from JSON, then DataInit puts the four sensors at the corners of the sensor
 * rectangle and picks the x/y table pair. FiguresStart scales the counts into circle radii and
 * grows them until neighbouring circle crossings close up, then derives a touch point in mm from
 * where the lines between those crossings meet and from their bounding-box centre. NewFiguresStart
 * wraps that step. By model and mode it adds a temperature shift of y, an affine fit to a grid
 * block chosen by temperature, or a second pass with back-calculated speeds. Fields carry state
 * between calls: _dBcvs keeps speeds, _subtype decides how FiguresStart makes radii, and nothing
 * is computed until SetSetting has run.
 */
using System;
using System.Net.Json;
using PSmtDB;
namespace LorraLor {

	public class NewMath {
		public int version;			// 核心程式的版本
		public int versionDb;		// 溫度參數庫的版本
		/// <summary>
		/// Set to 0 by DataInit; RadiusRevision compares opposite-corner radius sums against it.
		/// </summary>
		public double radius_offset_min { get; private set; }	// 修正半徑的最小值
		public double radius_offset { get; private set; }		// 修正半徑的運算結果

		/// <summary>
		/// Per-axis lookup tables. DataInit replaces both by type and fills them through SetDb.
		/// Set_SamplePoints indexes both with the table number taken from DBx.addsmt.
		/// </summary>
		public PSmtDB.SmtDB DBx = new PSmtDB.SmtDB();
		public PSmtDB.SmtDB DBy = new PSmtDB.SmtDB();

		/// <summary>
		/// Sensors sit at the corners of the sensor rectangle in the order (0,0), (0,Y), (X,Y),
		/// (X,0), so sensors i and (i+1) mod 4 always share an edge; r holds the current radius
		/// made from the counts.
		/// </summary>
		private SensorPoint[] _sensor = new SensorPoint[4];			// 4個位置感測器

		public Coords _monitor_size_mm;								// 螢幕大小，單位為mm，使用者自訂。
		private Coords _monitor_size_pixel;							// 螢幕大小，單位為pixel
		private Coords _monitor_offset_mm;							// 螢幕相對於感測器系統的偏移量，單位為mm
		private Coords _const_mm2pixel;								// mm轉pixel
		private Coords _const_pixel2mm;								// pixel轉mm
		private Coords _monitor_conter_pos;							// 螢幕中心點

		private Coords _sensor_size_mm;								// 四個感測器位置建構出的矩形解析度，即感測器系統大小。
		private Coords _target;										// 感測器系統的大小

		private Coords _temp_hit;									// 節點與節點連線交叉點純數學座標
		public Coords _temp_hit_3;									// 虛擬感測器投影回實體座標
		public Coords convert_point;								// 將虛擬感測器投影回實體座標之後的螢幕座標，單位為pixel
		public Coords convert_offset;								// 螢幕相對於感測器系統的修正偏移量，單位為pixel

		private double _v;											// 空氣中的聲速，單位為M/Sec
		private double _sp;											// 計算的誤差係數
		private int type;											// 表示目前的機型
		private int _subtype;										// 表示目前校正方式類型
		private double temp;										// 表示目前的溫度大小

		private double _s1_v;										// 只用來記錄設定檔的值
		private double _s2_v;										// 只用來記錄設定檔的值
		private double _s3_v;										// 只用來記錄設定檔的值
		private double _s4_v;										// 只用來記錄設定檔的值
		private double _dOffsetA;									// 調整A接收器聲速
		private double _dOffsetB;									// 調整B接收器聲速
		private double _dOffsetC;									// 調整C接收器聲速
		private double _dOffsetD;									// 調整D接收器聲速

		private bool _setcheck;										// 是否進行過設定

		/* Calculate_BCV */
		private int m_DivisionX;									// x軸分割數  +2
		private int m_DivisionY;									// y軸分割數  +2
		/// <summary>
		/// Shifted by the screen offset in pixels. Spacing is tighter near both ends (x steps 50,
		/// 100, 170, 170, 170, 170, 100, 50), so blocks near an edge cover a smaller area.
		/// </summary>
		private int[] ReferenceX = new int[9];						// x軸理論值
		private int[] ReferenceY = new int[13];						// y軸理論值
		/// <summary>
		/// Row-major 3-by-3 block: entry k is column k % 3 and row k / 3 around (m_posX, m_posY),
		/// with column 0 toward smaller x and row 0 toward smaller y.
		/// </summary>
		private int[,] ReferencePoint = new int[9, 2];				// 鄰近點理論座標
		/// <summary>
		/// Matches ReferencePoint entry for entry; the affine fit maps these table values onto the
		/// reference ones.
		/// </summary>
		private int[,] SamplePoint = new int[9, 2];					// 鄰近點計算值座標
		/// <summary>
		/// Centre column of the 3-by-3 block, kept in 1..7 by Set_IdealPoints; m_posY is the centre
		/// row, kept in 1..11.
		/// </summary>
		private int m_posX;											// 目前接近的位置
		private int m_posY;											// 目前接近的位置
		/// <summary>
		/// Affine coefficients from Get_Calibration_Coefficient: output x = KX1*Px + KX2*Py + KX3,
		/// and output y is formed the same way with the KY values.
		/// </summary>
		private double KX1, KX2, KX3, KY1, KY2, KY3;				// 校正轉為實際可使用的螢幕座標之係數
		/* Calculate_BCV */

		private double[] _data = new double[4];						// 量測到的計數值

		/// <summary>
		/// Entry i is the distance from nodal point i to nodal point i+1, with 3 wrapping to 0.
		/// FiguresStart stops growing the radius once the smallest entry is 0.5 or less.
		/// </summary>
		private double[] point_distance = new double[4];			// 4個聲波邊界點位置節點之間距，用來判定是否有重疊。

		/// <summary>
		/// Filled at the end of NewFiguresStart as convert_point minus convert_offset, both in
		/// pixels.
		/// </summary>
		public double[] conver_final = new double[2];				// 回傳修正過後的螢幕座標，理由是還須扣掉螢幕中心點偏移量

		/// <summary>
		/// Per-sensor speeds read by SensorDataSet. SetSetting resets them to 346. Inch32Data,
		/// Inch50Data, Inch49Data and the C*ZeroTempSpeed helpers overwrite them, and the values
		/// carry over into later calls.
		/// </summary>
		public double[] _dBcvs = new double[4];                     // 使用者要查看聲速時，可抓這東西查看。單位為m／s。
		/// <summary>
		/// Distances in mm from each corner to _temp_hit_3. BackCalculationInternalPointsDistance
		/// fills them and BackCalculationBcvs turns them into speeds.
		/// </summary>
		private double[] backCalculationDistance = new double[4];

		/// <summary>
		/// Only used for the first gap check in FiguresStart; the points that locate the touch are
		/// always taken from nodal_point_revision.
		/// </summary>
		private Coords[] _target_nodal = new Coords[4];				// 未修正的節點邊界座標
		private Coords[] nodal_point_revision = new Coords[4];		// 修正後的節點邊界座標

		/// <summary>
		/// Same corner positions as _sensor, kept separately for the back-calculation of distances.
		/// </summary>
		private Coords _cAPoint;                                    // 感測器1實體座標。
		private Coords _cBPoint;                                    // 感測器2實體座標。
		private Coords _cCPoint;                                    // 感測器3實體座標。
		private Coords _cDPoint;                                    // 感測器4實體座標。

		/// <summary>
		/// 設定檔，通常在做初始化時呼叫。
		/// </summary>
		/// <param name="jsonData">設定資料</param>
		public void SetSetting( JsonObject jsonData ) {
			// Must run before anything else. It sets _setcheck, which FiguresStart checks, and it
			// ends with DataInit, which needs the type and sensor size read here.
			version = 2001;
			_setcheck = true;
			// The cast throws InvalidCastException if the object is not a JsonObjectCollection,
			// and double.Parse or int.Parse throws FormatException on text that is not a number.
			JsonObjectCollection json = (JsonObjectCollection)jsonData;
			// Speeds left from earlier calls are reset, so every SetSetting starts all four
			// sensors from 346.
			_dBcvs[0] = 346.0;
			_dBcvs[1] = 346.0;
			_dBcvs[2] = 346.0;
			_dBcvs[3] = 346.0;
			_v = double.Parse( json[ "v" ].GetValue().ToString() );
			_sp = double.Parse( json[ "sp" ].GetValue().ToString() );

			type = int.Parse( json[ "type" ].GetValue().ToString() );

			// Each size, offset or centre array is read as [x, y].
			JsonArrayCollection arr = (JsonArrayCollection)json[ "m_mm" ];
			_monitor_size_mm.x = double.Parse( arr[ 0 ].GetValue().ToString() ); _monitor_size_mm.y = double.Parse( arr[ 1 ].GetValue().ToString() );
			arr = (JsonArrayCollection)json[ "s_mm" ];
			_sensor_size_mm.x = double.Parse( arr[ 0 ].GetValue().ToString() ); _sensor_size_mm.y = double.Parse( arr[ 1 ].GetValue().ToString() );

			arr = (JsonArrayCollection)json[ "o_mm" ];
			_monitor_offset_mm.x = double.Parse( arr[ 0 ].GetValue().ToString() ); _monitor_offset_mm.y = double.Parse( arr[ 1 ].GetValue().ToString() );

			arr = (JsonArrayCollection)json[ "m_p" ];
			_monitor_size_pixel.x = double.Parse( arr[ 0 ].GetValue().ToString() ); _monitor_size_pixel.y = double.Parse( arr[ 1 ].GetValue().ToString() );

			arr = (JsonArrayCollection)json[ "m_ctp" ];
			_monitor_conter_pos.x = double.Parse( arr[ 0 ].GetValue().ToString() ); _monitor_conter_pos.y = double.Parse( arr[ 1 ].GetValue().ToString() );

			// Ratios between pixel and mm sizes: 1920 px over 960 mm gives mm2pixel 2 and pixel2mm
			// 0.5. A zero size gives an infinite or NaN ratio rather than an exception, because
			// the division is in double.
			_const_mm2pixel.x = _monitor_size_pixel.x / _monitor_size_mm.x;
			_const_mm2pixel.y = _monitor_size_pixel.y / _monitor_size_mm.y;

			_const_pixel2mm.x = _monitor_size_mm.x / _monitor_size_pixel.x;
			_const_pixel2mm.y = _monitor_size_mm.y / _monitor_size_pixel.y;

			// Dividing by pixel2mm is the same as multiplying by mm2pixel, so at 0.5 mm per pixel
			// a 10 mm offset becomes 20 px. NewFiguresStart recomputes the same value on every
			// call.
			convert_offset.x = _monitor_offset_mm.x / _const_pixel2mm.x;
			convert_offset.y = _monitor_offset_mm.y / _const_pixel2mm.y;

			arr = (JsonArrayCollection)json[ "s_ofs" ];
			_s1_v = double.Parse( arr[ 0 ].GetValue().ToString() );
			_s2_v = double.Parse( arr[ 1 ].GetValue().ToString() );
			_s3_v = double.Parse( arr[ 2 ].GetValue().ToString() );
			_s4_v = double.Parse( arr[ 3 ].GetValue().ToString() );

			// Sensor positions, tables and the reference grid all depend on the values read above,
			// so this call comes last.
			DataInit( _sensor_size_mm );
		}
		/// <summary>
		/// 系統做初始化感測器相關座標所用，同時間將對應機型的溫度參數庫匯入。
		/// </summary>
		/// <param name="coords">系統整個感測器解析度</param>
		private void DataInit( Coords coords ) {
			// _target is the sensor rectangle size in mm, and all later geometry is placed inside
			// it.
			_target.x = coords.x;
			_target.y = coords.y;

			/* Sensor */
			_sensor[ 0 ].x = 0.0;		// sensor 1
			_sensor[ 0 ].y = 0.0;
			_sensor[ 0 ].r = 0.0;
			_sensor[ 0 ].tick = 0.0;
			_cAPoint.x = 0.0;
			_cAPoint.y = 0.0;

			_sensor[ 1 ].x = 0.0;		// sensor 2
			_sensor[ 1 ].y = _target.y;
			_sensor[ 1 ].r = 0.0;
			_sensor[ 1 ].tick = 0.0;
			_cBPoint.x = 0.0;
			_cBPoint.y = _target.y;

			_sensor[ 2 ].x = _target.x;	// sensor 3
			_sensor[ 2 ].y = _target.y;
			_sensor[ 2 ].r = 0.0;
			_sensor[ 2 ].tick = 0.0;
			_cCPoint.x = _target.x;
			_cCPoint.y = _target.y;

			_sensor[ 3 ].x = _target.x;	// sensor 4
			_sensor[ 3 ].y = 0.0;
			_sensor[ 3 ].r = 0.0;
			_sensor[ 3 ].tick = 0.0;
			_cDPoint.x = _target.x;
			_cDPoint.y = 0.0;
			/* Sensor */

			radius_offset_min = 0;	/* 設定修正半徑的最小值 */

			/* 決定對應的接收器機型溫度參數庫 */
			if( type == 0 ) {
				// Types 2 and 3 load the same table pair. Any other type keeps the pair already
				// held, which on a first call is the plain SmtDB created with the field.
				DBx = new SMT32NDBx();
				DBy = new SMT32NDBy();
			} else if( type == 1 ) {
				DBx = new SMT50KDBx();
				DBy = new SMT50KDBy();
			} else if( type == 2 ) {
				DBx = new SMT24ADBx();
				DBy = new SMT24ADBy();
			} else if( type == 3 ) {
				DBx = new SMT24ADBx();
				DBy = new SMT24ADBy();
			} else if( type == 4 ) {
				DBx = new SMT27ADBx();
				DBy = new SMT27ADBy();
			} else if( type == 5 ) {
				DBx = new SMT32ADBx();
				DBy = new SMT32ADBy();
			} else if( type == 6 ) {
				DBx = new SMT55KDBx();
				DBy = new SMT55KDBy();
			}
			// Both tables are filled before versionDb is read and before Set_SamplePoints does any
			// lookup.
			DBx.SetDb();
			DBy.SetDb();
			versionDb = DBx.GetVersion();		// 目前溫度參數庫的版本
			// The pixel offset is truncated toward zero, so 20.7 px shifts the grid by 20.
			SetTotalIdealPoints( ( int )convert_offset.x, ( int )convert_offset.y );
		}
		/// <summary>
		/// 建立x軸9個、y軸13個理論座標
		/// </summary>
		private void SetTotalIdealPoints( int offx, int offy ) {
			// The counts include the two outer values on each side, so Set_IdealPoints can always
			// take one value on either side of the chosen centre.
			m_DivisionX = 9;			//x軸分割數  +2
			m_DivisionY = 13;			//y軸分割數  +2
			ReferenceX[ 0 ] = 50 + offx;
			ReferenceX[ 1 ] = 100 + offx;
			ReferenceX[ 2 ] = 200 + offx;
			ReferenceX[ 3 ] = 370 + offx;
			ReferenceX[ 4 ] = 540 + offx;
			ReferenceX[ 5 ] = 710 + offx;
			ReferenceX[ 6 ] = 880 + offx;
			ReferenceX[ 7 ] = 980 + offx;
			ReferenceX[ 8 ] = 1030 + offx;
			ReferenceY[ 0 ] = 30 + offy;
			ReferenceY[ 1 ] = 50 + offy;
			ReferenceY[ 2 ] = 100 + offy;
			ReferenceY[ 3 ] = 150 + offy;
			ReferenceY[ 4 ] = 420 + offy;
			ReferenceY[ 5 ] = 690 + offy;
			ReferenceY[ 6 ] = 960 + offy;
			ReferenceY[ 7 ] = 1230 + offy;
			ReferenceY[ 8 ] = 1500 + offy;
			ReferenceY[ 9 ] = 1770 + offy;
			ReferenceY[ 10 ] = 1820 + offy;
			ReferenceY[ 11 ] = 1870 + offy;
			ReferenceY[ 12 ] = 1890 + offy;

		}

		#region "using in Deviation NewSoundSpeed"
		/// <summary>
		/// 依觸控點的座標找出鄰近的9個理論座標，並取得對應的取樣座標
		/// </summary>
		/// <param name="x">觸控點的螢幕座標X值</param>
		/// <param name="y">觸控點的螢幕座標Y值</param>
		/// <param name="t">溫度值</param>
		private void Set_IdealPoints( int x, int y, double t ) {
			int i;
			//x座標位置決定
			for( i = 2; i < m_DivisionX - 1; i++ ) {
				if( ReferenceX[ i ] > x ) {
					int intv = ( ReferenceX[ i ] - ReferenceX[ i - 1 ] ) / 2;
					if( ( ReferenceX[ i - 1 ] + intv ) > x ) m_posX = i - 1;
					else m_posX = i;
					break;
				}
				else {
					if( i == m_DivisionX - 2 ) {
						m_posX = i;
					}
				}
			}

			//y座標位置決定
			for( i = 2; i < m_DivisionY - 1; i++ ) {
				if( ReferenceY[ i ] > y ) {
					int intv = ( ReferenceY[ i ] - ReferenceY[ i - 1 ] ) / 2;
					if( ( ReferenceY[ i - 1 ] + intv ) > y ) m_posY = i - 1;
					else m_posY = i;
					break;
				}
				else {
					if( i == m_DivisionY - 2 ) {
						m_posY = i;
					}
				}
			}

			//理論值配對
			ReferencePoint[ 0, 0 ] = ReferenceX[ m_posX - 1 ]; ReferencePoint[ 0, 1 ] = ReferenceY[ m_posY - 1 ];
			ReferencePoint[ 1, 0 ] = ReferenceX[ m_posX ]; ReferencePoint[ 1, 1 ] = ReferenceY[ m_posY - 1 ];
			ReferencePoint[ 2, 0 ] = ReferenceX[ m_posX + 1 ]; ReferencePoint[ 2, 1 ] = ReferenceY[ m_posY - 1 ];
			ReferencePoint[ 3, 0 ] = ReferenceX[ m_posX - 1 ]; ReferencePoint[ 3, 1 ] = ReferenceY[ m_posY ];
			ReferencePoint[ 4, 0 ] = ReferenceX[ m_posX ]; ReferencePoint[ 4, 1 ] = ReferenceY[ m_posY ];
			ReferencePoint[ 5, 0 ] = ReferenceX[ m_posX + 1 ]; ReferencePoint[ 5, 1 ] = ReferenceY[ m_posY ];
			ReferencePoint[ 6, 0 ] = ReferenceX[ m_posX - 1 ]; ReferencePoint[ 6, 1 ] = ReferenceY[ m_posY + 1 ];
			ReferencePoint[ 7, 0 ] = ReferenceX[ m_posX ]; ReferencePoint[ 7, 1 ] = ReferenceY[ m_posY + 1 ];
			ReferencePoint[ 8, 0 ] = ReferenceX[ m_posX + 1 ]; ReferencePoint[ 8, 1 ] = ReferenceY[ m_posY + 1 ];

			// The table lookup uses the same m_posX and m_posY, so the two blocks line up entry
			// for entry.
			Set_SamplePoints( t, 9 );		//9 points
		}
		/// <summary>
		/// Picks a temperature slot and copies the matching block of table values, then fits the
		/// coefficients. Below 10 degrees the slot is 0 and at 40 or above it is 239; in between,
		/// each 0.125 degree is one slot. So t = 25 gives (25 - 10) / 0.125 = 120, and the cast
		/// truncates, so 25.1 also gives 120.
		/// </summary>
		private void Set_SamplePoints( double t, int n ) {
			double index;
			if( t < 10.0 )
				index = 0.0;
			else if( t >= 40.0 )
				index = 239.0;     //define max 240
			else
				index = ( t - 10 ) / 0.125;

			/*紀錄DB中的溫度插值*/
			int addT = DBx.addsmt[ ( int )index ];

			// Tables are indexed [row, column], with the row from y and the column from x. The y
			// table reuses the slot found through DBx.addsmt. The 4-point case takes the 2-by-2
			// block from the centre toward larger x and y.
			if( n == 9 ) {
				/*使用matrix格式帶入偏移值*/
				SamplePoint[ 0, 0 ] = DBx.smtdb[ addT ][ m_posY - 1, m_posX - 1 ]; SamplePoint[ 0, 1 ] = DBy.smtdb[ addT ][ m_posY - 1, m_posX - 1 ];
				SamplePoint[ 1, 0 ] = DBx.smtdb[ addT ][ m_posY - 1, m_posX ]; SamplePoint[ 1, 1 ] = DBy.smtdb[ addT ][ m_posY - 1, m_posX ];
				SamplePoint[ 2, 0 ] = DBx.smtdb[ addT ][ m_posY - 1, m_posX + 1 ]; SamplePoint[ 2, 1 ] = DBy.smtdb[ addT ][ m_posY - 1, m_posX + 1 ];
				SamplePoint[ 3, 0 ] = DBx.smtdb[ addT ][ m_posY, m_posX - 1 ]; SamplePoint[ 3, 1 ] = DBy.smtdb[ addT ][ m_posY, m_posX - 1 ];
				SamplePoint[ 4, 0 ] = DBx.smtdb[ addT ][ m_posY, m_posX ]; SamplePoint[ 4, 1 ] = DBy.smtdb[ addT ][ m_posY, m_posX ];
				SamplePoint[ 5, 0 ] = DBx.smtdb[ addT ][ m_posY, m_posX + 1 ]; SamplePoint[ 5, 1 ] = DBy.smtdb[ addT ][ m_posY, m_posX + 1 ];
				SamplePoint[ 6, 0 ] = DBx.smtdb[ addT ][ m_posY + 1, m_posX - 1 ]; SamplePoint[ 6, 1 ] = DBy.smtdb[ addT ][ m_posY + 1, m_posX - 1 ];
				SamplePoint[ 7, 0 ] = DBx.smtdb[ addT ][ m_posY + 1, m_posX ]; SamplePoint[ 7, 1 ] = DBy.smtdb[ addT ][ m_posY + 1, m_posX ];
				SamplePoint[ 8, 0 ] = DBx.smtdb[ addT ][ m_posY + 1, m_posX + 1 ]; SamplePoint[ 8, 1 ] = DBy.smtdb[ addT ][ m_posY + 1, m_posX + 1 ];
			} else if( n == 4 ) {
				/*使用matrix格式帶入偏移值*/
				SamplePoint[ 0, 0 ] = DBx.smtdb[ addT ][ m_posY, m_posX ]; SamplePoint[ 0, 1 ] = DBy.smtdb[ addT ][ m_posY, m_posX ];
				SamplePoint[ 1, 0 ] = DBx.smtdb[ addT ][ m_posY, m_posX + 1 ]; SamplePoint[ 1, 1 ] = DBy.smtdb[ addT ][ m_posY, m_posX + 1 ];
				SamplePoint[ 2, 0 ] = DBx.smtdb[ addT ][ m_posY + 1, m_posX ]; SamplePoint[ 2, 1 ] = DBy.smtdb[ addT ][ m_posY + 1, m_posX ];
				SamplePoint[ 3, 0 ] = DBx.smtdb[ addT ][ m_posY + 1, m_posX + 1 ]; SamplePoint[ 3, 1 ] = DBy.smtdb[ addT ][ m_posY + 1, m_posX + 1 ];
			}

			/*計算其修正係數KX,KY*/
			Get_Calibration_Coefficient( n );
		}

		/// <summary>
		/// Fits an affine map from table values to reference values. Three points give an exact
		/// fit. With more points, the sums form the least-squares normal equations; dividing the
		/// first by the sum of x, the second by the sum of y and the third by N turns them into
		/// three pseudo points that the same three-point formulas solve. Fewer than three points
		/// return 0 and leave the coefficients unchanged.
		/// </summary>
		private int Get_Calibration_Coefficient( int N ) {
			int i;
			double[] Ax = new double[ 3 ];		// using in calibration points X value
			double[] Ay = new double[ 3 ];		// using in calibration points Y value
			double[] Bx = new double[ 3 ];		// using in calibration points X' value
			double[] By = new double[ 3 ];		// using in calibration points Y' value
			if( N < 3 ) return 0;               // less than 3 points calibration is error

			if( N == 3 ) {              // fixed use 3 point data calibraiton
				for( i = 0; i < N; i++ ) {
					Ax[ i ] = SamplePoint[ i, 0 ];
					Ay[ i ] = SamplePoint[ i, 1 ];
					Bx[ i ] = ReferencePoint[ i, 0 ];
					By[ i ] = ReferencePoint[ i, 1 ];
				}
			} else if( N > 3 ) {
				for( i = 0; i < 3; i++ ) {
					Ax[ i ] = Ay[ i ] = 0; Bx[ i ] = By[ i ] = 0;
				}
				for( i = 0; i < N; i++ ) {
					Ax[ 2 ] += SamplePoint[ i, 0 ]; Ay[ 2 ] += SamplePoint[ i, 1 ];
					Bx[ 2 ] += ReferencePoint[ i, 0 ]; By[ 2 ] += ReferencePoint[ i, 1 ];
					// Ay[0] is copied from Ax[1] on each pass, so both end as the sum of x times
					// y.
					Ax[ 0 ] += ( ( double )SamplePoint[ i, 0 ] * SamplePoint[ i, 0 ] ); Ax[ 1 ] += ( ( double )SamplePoint[ i, 0 ] * SamplePoint[ i, 1 ] ); Ay[ 0 ] = Ax[ 1 ];
					Ay[ 1 ] += ( ( double )SamplePoint[ i, 1 ] * SamplePoint[ i, 1 ] );
					Bx[ 0 ] += ( ( double )SamplePoint[ i, 0 ] * ReferencePoint[ i, 0 ] );
					Bx[ 1 ] += ( ( double )SamplePoint[ i, 1 ] * ReferencePoint[ i, 0 ] );
					By[ 0 ] += ( ( double )SamplePoint[ i, 0 ] * ReferencePoint[ i, 1 ] );
					By[ 1 ] += ( ( double )SamplePoint[ i, 1 ] * ReferencePoint[ i, 1 ] );
				}
				// A zero sum of x or of y divides by zero here and puts infinities or NaN into the
				// coefficients.
				Ax[ 0 ] = Ax[ 0 ] / Ax[ 2 ]; Ax[ 1 ] = Ax[ 1 ] / Ay[ 2 ];
				Ay[ 0 ] = Ay[ 0 ] / Ax[ 2 ]; Ay[ 1 ] = Ay[ 1 ] / Ay[ 2 ];
				Bx[ 0 ] = Bx[ 0 ] / Ax[ 2 ]; Bx[ 1 ] = Bx[ 1 ] / Ay[ 2 ];
				By[ 0 ] = By[ 0 ] / Ax[ 2 ]; By[ 1 ] = By[ 1 ] / Ay[ 2 ];

				Ax[ 2 ] = Ax[ 2 ] / N;
				Ay[ 2 ] = Ay[ 2 ] / N;
				Bx[ 2 ] = Bx[ 2 ] / N;
				By[ 2 ] = By[ 2 ] / N;
			}
			// Cramer's rule on the three (Ax[i], Ay[i]) points. inv_den is zero when those points
			// lie on one line, and then all six coefficients become infinite or NaN.
			double inv_den = ( Ax[ 0 ] - Ax[ 2 ] ) * ( Ay[ 1 ] - Ay[ 2 ] ) - ( Ax[ 1 ] - Ax[ 2 ] ) * ( Ay[ 0 ] - Ay[ 2 ] );
			KX1 = ( ( Bx[ 0 ] - Bx[ 2 ] ) * ( Ay[ 1 ] - Ay[ 2 ] ) - ( Bx[ 1 ] - Bx[ 2 ] ) * ( Ay[ 0 ] - Ay[ 2 ] ) ) / inv_den;
			KX2 = ( ( Bx[ 1 ] - Bx[ 2 ] ) * ( Ax[ 0 ] - Ax[ 2 ] ) - ( Bx[ 0 ] - Bx[ 2 ] ) * ( Ax[ 1 ] - Ax[ 2 ] ) ) / inv_den;
			KX3 = ( Ay[ 0 ] * ( Ax[ 2 ] * Bx[ 1 ] - Ax[ 1 ] * Bx[ 2 ] ) + Ay[ 1 ] * ( Ax[ 0 ] * Bx[ 2 ] - Ax[ 2 ] * Bx[ 0 ] ) + Ay[ 2 ] * ( Ax[ 1 ] * Bx[ 0 ] - Ax[ 0 ] * Bx[ 1 ] ) ) / inv_den;

			KY1 = ( ( By[ 0 ] - By[ 2 ] ) * ( Ay[ 1 ] - Ay[ 2 ] ) - ( By[ 1 ] - By[ 2 ] ) * ( Ay[ 0 ] - Ay[ 2 ] ) ) / inv_den;
			KY2 = ( ( By[ 1 ] - By[ 2 ] ) * ( Ax[ 0 ] - Ax[ 2 ] ) - ( By[ 0 ] - By[ 2 ] ) * ( Ax[ 1 ] - Ax[ 2 ] ) ) / inv_den;
			KY3 = ( Ay[ 0 ] * ( Ax[ 2 ] * By[ 1 ] - Ax[ 1 ] * By[ 2 ] ) + Ay[ 1 ] * ( Ax[ 0 ] * By[ 2 ] - Ax[ 2 ] * By[ 0 ] ) + Ay[ 2 ] * ( Ax[ 1 ] * By[ 0 ] - Ax[ 0 ] * By[ 1 ] ) ) / inv_den;
			return N;
		}


		/// <summary>
		/// Adding 0.5 and truncating rounds positive results half up: 102.5 gives 103 and 102.4
		/// gives 102. Negative results are truncated toward zero instead.
		/// </summary>
		private Coords Do_Calibration( double Px, double Py ) {
			Coords outcoords;
			outcoords.x = ( int )( KX1 * Px + KX2 * Py + KX3 + 0.5 );
			outcoords.y = ( int )( KY1 * Px + KY2 * Py + KY3 + 0.5 );
			return outcoords;
		}
		/// <summary>
		/// 依機型(inch)與校正方式(subType)計算觸控點的螢幕座標
		/// inch=0,32寸
		/// inch=1,50寸
		/// inch=2,49寸
		/// inch=3,32寸
		/// inch=4,55寸
		/// inch=5,54寸
		/// </summary>
		/// <param name="a">感測器計數值</param>
		/// <param name="b">感測器計數值</param>
		/// <param name="c">感測器計數值</param>
		/// <param name="d">感測器計數值</param>
		/// <param name="temp">介質目前的溫度</param>
		/// <param name="inch">機型</param>
		/// <param name="subType">校正方式類型</param>
		public void NewFiguresStart( int a, int b, int c, int d, double temp, int inch, int subType ) {
			// Both fields must be stored before any branch runs. FiguresStart reads _subtype to
			// choose between per-sensor speeds and the temperature formula, and the speed helpers
			// read temp.
			this.temp = temp;
			this._subtype = subType;
			// Each call starts from the configured screen offset, which Inch32Data may replace.
			convert_offset.x = _monitor_offset_mm.x * _const_mm2pixel.x;
			convert_offset.y = _monitor_offset_mm.y * _const_mm2pixel.y;
			// For inch 0 and 1, subType 0 takes the model's own speed path and subType 1 keeps the
			// current speeds and applies the grid fit. Since _subtype is at most 1 in both,
			// FiguresStart uses SensorDataSet.
			if( inch == 0 ) {    //校正 32寸
				if( subType == 0 ) {
					Inch32Data( a, b, c, d );
				} else if( subType == 1 ) {
					FiguresStart( a, b, c, d );
					/*計算出其擬似螢幕座標*/
					int Px = ( int )convert_point.x, Py = ( int )convert_point.y;
					// The point is truncated to whole pixels only to choose the grid block; the
					// fit itself is applied to the unrounded convert_point.
					Set_IdealPoints( Px, Py, temp );
					/*使用matrix格式來做偏移值的處理*/
					convert_point = Do_Calibration( convert_point.x, convert_point.y );
				}
			} else if( inch == 1 ) {     //校正 50寸
				if( subType == 0 ) {
					Inch50Data( a, b, c, d );
				} else if( subType == 1 ) {
					FiguresStart( a, b, c, d );
					/*計算出其擬似螢幕座標*/
					int Px = ( int )convert_point.x, Py = ( int )convert_point.y;
					Set_IdealPoints( Px, Py, temp );
					/*使用matrix格式來做偏移值的處理*/
					convert_point = Do_Calibration( convert_point.x, convert_point.y );
				}
			} else if( inch == 2 ) {     //校正 49寸
				// For inch 2 and 3, subType 2 makes FiguresStart build radii from temperature and
				// then fits the result to the grid. subType 1 keeps the per-sensor speeds and
				// shifts y only.
				FiguresStart( a, b, c, d );
				if( subType == 1 ) {    //no touch panel temp
					if( temp <= 37 ) {
						// The shift grows with the distance from half the sensor height and
						// changes sign across it. At 25 degrees the factor is about 0.0128. With a
						// 400 mm rectangle, 0.5 mm per pixel and a point at y = 100 mm, (200 -
						// 100) * 0.0128 = 1.28 mm, about 2.55 px, is subtracted.
						double _m = 0.000171 * Math.Pow( temp, 2 ) - 0.007862 * temp + 0.102445;
						double _m_re = ( ( _sensor_size_mm.y * 0.5 ) - ( convert_point.y * _const_pixel2mm.y ) ) * _m;
						_m_re = _m_re / _const_pixel2mm.y;
						convert_point.y -= _m_re;
					} else {
						// Above 37 degrees a straight line takes over. At 37 the two forms give
						// about 0.046 and 0.047, so the step at the switch is small.
						double _m = 0.003 * temp - 0.064;
						double _m_re = ( ( _sensor_size_mm.y * 0.5 ) - ( convert_point.y * _const_pixel2mm.y ) ) * _m;
						_m_re = _m_re / _const_pixel2mm.y;
						convert_point.y -= _m_re;
					}
				} else if( subType == 2 ) {   //have touch panel freq
					int Px = ( int )convert_point.x, Py = ( int )convert_point.y;
					Set_IdealPoints( Px, Py, temp );
					/*使用matrix格式來做偏移值的處理*/
					convert_point = Do_Calibration( convert_point.x, convert_point.y );
				}
			} else if( inch == 3 ) {     //校正 32寸
				FiguresStart( a, b, c, d );
				if( subType == 1 ) {
					// Same y correction as for inch 2.
					if( temp <= 37 ) {
						double _m = 0.000171 * Math.Pow( temp, 2 ) - 0.007862 * temp + 0.102445;
						double _m_re = ( ( _sensor_size_mm.y * 0.5 ) - ( convert_point.y * _const_pixel2mm.y ) ) * _m;
						_m_re = _m_re / _const_pixel2mm.y;
						convert_point.y -= _m_re;
					} else {
						double _m = 0.003 * temp - 0.064;
						double _m_re = ( ( _sensor_size_mm.y * 0.5 ) - ( convert_point.y * _const_pixel2mm.y ) ) * _m;
						_m_re = _m_re / _const_pixel2mm.y;
						convert_point.y -= _m_re;
					}
				} else if( subType == 2 ) {
					//計算出其擬似螢幕座標
					int Px = ( int )convert_point.x, Py = ( int )convert_point.y;
					Set_IdealPoints( Px, Py, temp );
					//使用matrix格式來做偏移值的處理
					convert_point = Do_Calibration( convert_point.x, convert_point.y );
				}
			} else if( inch == 4 ) {    //校正 55寸
				// For inch 4 and 5, only subType 0 applies the grid fit. With any other subType
				// the FiguresStart result stands, and its radii come from temperature when subType
				// is above 1.
				FiguresStart( a, b, c, d );
				/*使用matrix格式帶入偏移值*/
				if( subType == 0 ) {
					int Px = ( int )convert_point.x, Py = ( int )convert_point.y;
					Set_IdealPoints( Px, Py, temp );
					/*使用matrix格式來做偏移值的處理*/
					convert_point = Do_Calibration( convert_point.x, convert_point.y );
				}

			} else if( inch == 5 ) {    //校正 54寸
				FiguresStart( a, b, c, d );
				/*使用matrix格式帶入偏移值*/
				if( subType == 0 ) {
					int Px = ( int )convert_point.x, Py = ( int )convert_point.y;
					Set_IdealPoints( Px, Py, temp );
					/*使用matrix格式來做偏移值的處理*/
					convert_point = Do_Calibration( convert_point.x, convert_point.y );
				}
			} else {
				// Any other inch value only runs the geometry.
				FiguresStart( a, b, c, d );
			}
			// The offset is removed last. Inch32Data's replacement holds for its own call only.
			conver_final[ 0 ] = convert_point.x - convert_offset.x;		// 最後實際的X座標
			conver_final[ 1 ] = convert_point.y - convert_offset.y;		// 最後實際的Y座標
		}

		/// <summary>
		/// 32寸校正使用
		/// </summary>
		/// <param name="a">感測器計數值</param>
		/// <param name="b">感測器計數值</param>
		/// <param name="c">感測器計數值</param>
		/// <param name="d">感測器計數值</param>
		private void Inch32Data( int a, int b, int c, int d ) {
			// Runs the geometry twice. The first pass gives a position in mm from the current
			// speeds, and the corner distances to that position set new speeds for all four
			// sensors; the second pass uses them. For a 500 mm distance the speed is 334.63 *
			// 500^0.0054, about 346.0. The new speeds stay in _dBcvs, so the next call's first
			// pass starts from them.
			double t_y, t_x;
			FiguresStart( a, b, c, d );

			BackCalculationInternalPointsDistance();    //己取得四個回推邊界點座標

			BackCalculationBcvs();                      //回推聲速值

			FiguresStart( a, b, c, d );

			// Picks offsets in mm by temperature band (below 28, below 30, up to 33, above) and by
			// the position from the second pass. y uses a curve above 264 (314 in the two warmer
			// bands) and a line below that. x uses a fixed value or a line, depending on whether x
			// is below 31, above 373 or in between.
			if( temp < 28 ) {
				if( _temp_hit_3.y > 264 )
					t_y = 0.00001 * Math.Pow( _temp_hit_3.y, 2 ) - 0.0271 * _temp_hit_3.y + 20.162;
				else
					t_y = -0.013 * _temp_hit_3.y + 17.432;

				if( _temp_hit_3.x < 31 )
					t_x = 3;
				else if( _temp_hit_3.x > 373 )
					t_x = 8;
				else
					t_x = 7.5;
			} else if( temp < 30 ) {
				if( _temp_hit_3.y > 264 )
					t_y = 0.00003 * Math.Pow( _temp_hit_3.y, 2 ) - 0.043 * _temp_hit_3.y + 24.172;
				else
					t_y = -0.0141 * _temp_hit_3.y + 18.178;

				if( _temp_hit_3.x < 31 )
					t_x = 2.5;
				else if( _temp_hit_3.x > 373 )
					t_x = 3.5;
				else
					t_x = 3;
			} else if( temp <= 33 ) {
				if( _temp_hit_3.y > 314 )
					t_y = 0.00003 * Math.Pow( _temp_hit_3.y, 2 ) - 0.0463 * _temp_hit_3.y + 26.185;
				else
					t_y = -0.0221 * _temp_hit_3.y + 24.055;

				if( _temp_hit_3.x < 31 )
					t_x = 6;
				else if( _temp_hit_3.x > 373 )
					t_x = 0.03 * _temp_hit_3.x - 3.59;
				else
					t_x = 7;
			} else {
				if( _temp_hit_3.y > 314 )
					t_y = 0.00003 * Math.Pow( _temp_hit_3.y, 2 ) - 0.0492 * _temp_hit_3.y + 28.196;
				else
					t_y = -0.029 * _temp_hit_3.y + 27.029;

				if( _temp_hit_3.x < 31 )
					t_x = 4.5;
				else if( _temp_hit_3.x > 373 )
					t_x = 0.03 * _temp_hit_3.x - 2.59;
				else
					t_x = 8;
			}

			// Converts the mm offsets to pixels and replaces the offset set in NewFiguresStart. At
			// 25 degrees and y = 100 mm, t_y = -0.013 * 100 + 17.432 = 16.132 mm, which is 32.264
			// px at 0.5 mm per pixel.
			convert_offset.x = ( t_x ) / _const_pixel2mm.x;
			convert_offset.y = ( t_y ) / _const_pixel2mm.y;
		}

		/// <summary>
		/// 50寸校正使用
		/// </summary>
		/// <param name="a">感測器計數值</param>
		/// <param name="b">感測器計數值</param>
		/// <param name="c">感測器計數值</param>
		/// <param name="d">感測器計數值</param>
		private void Inch50Data( int a, int b, int c, int d ) {
			// Only the first zero count, in the order a, b, c, d, picks a speed set. With no zero
			// count, the speeds from the previous call are reused.
			if( a == 0 ) {           // A
				C1ZeroTempSpeed();
			} else if( b == 0 ) {    // B
				C2ZeroTempSpeed();
			} else if( c == 0 ) {    // C
				C3ZeroTempSpeed();
			} else if( d == 0 ) {    // D
				C4ZeroTempSpeed();
			}
			FiguresStart( a, b, c, d );
		}

		/// <summary>
		/// Same selection as Inch50Data, but it sets fixed speeds instead of temperature formulas.
		/// </summary>
		private void Inch49Data( int a, int b, int c, int d ) {
			if( a == 0 ) {
				_dBcvs[ 0 ] = 351;
				_dBcvs[ 1 ] = 355;
				_dBcvs[ 2 ] = 353.5;
				_dBcvs[ 3 ] = 351.5;
			} else if( b == 0 ) {
				_dBcvs[ 0 ] = 355;
				_dBcvs[ 1 ] = 355;
				_dBcvs[ 2 ] = 355.5;
				_dBcvs[ 3 ] = 362;
			} else if( c == 0 ) {
				_dBcvs[ 0 ] = 360.7;
				_dBcvs[ 1 ] = 354;
				_dBcvs[ 2 ] = 355;
				_dBcvs[ 3 ] = 355;
			} else if( d == 0 ) {
				_dBcvs[ 0 ] = 351;
				_dBcvs[ 1 ] = 354;
				_dBcvs[ 2 ] = 355;
				_dBcvs[ 3 ] = 352;
			}
			FiguresStart( a, b, c, d );
		}
		/// <summary>
		/// 被外部其他model呼叫的入口點，參數應該依序為1開始的s1, s2, s3, s4
		/// </summary>
		public void FiguresStart( int a, int b, int c, int d ) {
			// Without SetSetting the call returns at once and leaves every result field as it was.
			if( !_setcheck )
				return;

			// The counts are passed in the order b, a, d, c. So sensor 0 at (0,0) gets b, sensor 1
			// at (0,Y) gets a, sensor 2 at (X,Y) gets d and sensor 3 at (X,0) gets c.
			if( _subtype > 1 )
				SensorDataSet_re( b, a, d, c, temp );
			else
				SensorDataSet( b, a, d, c );	// 設定解析度，僅中間函數式使用

			// Starts from the smallest common radius increase that lets the pair of edge-sharing
			// circles with the widest gap meet.
			RadiusRevision();				// 設定適當的修正半徑放入radius_offset

			InternalNodal4Point( _target_nodal, radius_offset );		// 使用radius_offset運算4個端點座標
			InternalPointsDistance( _target_nodal );

			double mindis = 0;		// 最小距離
			double curRadius_offset = 0;	// 當下半徑計算結果
			double adjust = 0;
			int whileCount = 0;		// 迴圈次數
			bool caculate = true;	// 計算迴圈所用的條件

			// Each pass grows all four radii by a step tied to the smallest gap. A gap of 12 adds
			// 12 / 5 = 2.4, gaps in (3, 5] add 1.5, (2, 3] add 1, (1, 2] add 0.5 and (0.5, 1] add
			// 0.1. The loop stops when the smallest gap is 0.5 or less, or after 50 steps, and
			// keeps the last points.
			curRadius_offset = radius_offset;
			while( caculate ) {
				if( point_distance[ 0 ] < point_distance[ 1 ] )
					mindis = point_distance[ 0 ];
				else
					mindis = point_distance[ 1 ];

				if( point_distance[ 2 ] < mindis )
					mindis = point_distance[ 2 ];

				if( point_distance[ 3 ] < mindis )
					mindis = point_distance[ 3 ];

				if( mindis > 0.5 ) {
					++whileCount;
					if( mindis > 5 )
						adjust = mindis / 5;
					else if( mindis > 3 )
						adjust = 1.5;
					else if( mindis > 2 )
						adjust = 1;
					else if( mindis > 1 )
						adjust = 0.5;
					else
						adjust = 0.1;



					curRadius_offset = curRadius_offset + adjust;
					InternalNodal4Point( nodal_point_revision, curRadius_offset );
					InternalPointsDistance( nodal_point_revision );

					if( whileCount >= 50 )
						caculate = false;
				} else {
					caculate = false;

					// If no step was taken, nodal_point_revision has not been filled in this call,
					// so it is filled at the starting radius.
					if( whileCount == 0 ) {
						InternalNodal4Point( nodal_point_revision, curRadius_offset );
						InternalPointsDistance( nodal_point_revision );
					}
				}
			}

			/* 利用上方算出來的四個端點，計算出中心交叉點 */
			_temp_hit = IntersectPoint2D( nodal_point_revision[ 0 ],
										  nodal_point_revision[ 2 ],
										  nodal_point_revision[ 1 ],
										  nodal_point_revision[ 3 ] );

			// (-1,-1) marks no crossing. The diagonals 0-2 and 1-3 are tried first. If they fail,
			// edges 0-1 and 2-3 are tried, and if that result has a negative coordinate, edges 0-3
			// and 2-1 are tried.
			if( _temp_hit.x == -1.0 && _temp_hit.y == -1.0 ) {
				_temp_hit = IntersectPoint2D( nodal_point_revision[ 0 ],
											  nodal_point_revision[ 1 ],
											  nodal_point_revision[ 2 ],
											  nodal_point_revision[ 3 ] );
				if( _temp_hit.x < 0.0 || _temp_hit.y < 0.0 ) {
					_temp_hit = IntersectPoint2D( nodal_point_revision[ 0 ],
												  nodal_point_revision[ 3 ],
												  nodal_point_revision[ 2 ],
												  nodal_point_revision[ 1 ] );
				}
			}

			/* 使用算出的中心交叉點，算出最接近該中心交叉點的虛擬感測位置，並投影對應到4個實體感測器位置 */
			Coords temp_pp = EstimatePoint( nodal_point_revision[ 0 ],
											nodal_point_revision[ 1 ],
											nodal_point_revision[ 2 ],
											nodal_point_revision[ 3 ] );
			// With no crossing in any pairing, the centre of the box stands in for the crossing, so
			// the (-1,-1) marker is not taken as a point.
			if( _temp_hit.x == -1.0 && _temp_hit.y == -1.0 )
				_temp_hit = temp_pp;
			// The bounding-box centre of two points, each given twice, is their midpoint: a
			// crossing at (100, 200) and a box centre at (104, 196) give (102, 198) mm.
			_temp_hit_3 = EstimatePoint( _temp_hit,
										 _temp_hit,
										 temp_pp,
										 temp_pp );

			// Dividing mm by pixel2mm gives pixels: 102 mm at 0.5 mm per pixel is 204 px.
			convert_point.x = _temp_hit_3.x / _const_pixel2mm.x;	// 實際轉換成螢幕所需的pixel所需的最後座標
			convert_point.y = _temp_hit_3.y / _const_pixel2mm.y;	// 實際轉換成螢幕所需的pixel所需的最後座標
		}
		/// <summary>
		/// 依聲速與計數值算出各感測器到觸控點的距離
		/// </summary>
		/// <param name="s1">感測器1的計數值</param>
		/// <param name="s2">感測器2的計數值</param>
		/// <param name="s3">感測器3的計數值</param>
		/// <param name="s4">感測器4的計數值</param>
		private void SensorDataSet( int s1, int s2, int s3, int s4 ) {
			// Each sensor's length per count is its own speed times _sp, and its radius is that
			// length times the count. With speed 346 and _sp 0.002, a count of 500 gives 0.692 *
			// 500 = 346.
			_sensor[ 0 ].tick = _dBcvs[ 0 ] * _sp;
			_sensor[ 1 ].tick = _dBcvs[ 1 ] * _sp;
			_sensor[ 2 ].tick = _dBcvs[ 2 ] * _sp;
			_sensor[ 3 ].tick = _dBcvs[ 3 ] * _sp;

			_sensor[ 0 ].r = _sensor[ 0 ].tick * s1;
			_sensor[ 1 ].r = _sensor[ 1 ].tick * s2;
			_sensor[ 2 ].r = _sensor[ 2 ].tick * s3;
			_sensor[ 3 ].r = _sensor[ 3 ].tick * s4;

			_data[ 0 ] = s1;
			_data[ 1 ] = s2;
			_data[ 2 ] = s3;
			_data[ 3 ] = s4;
		}
		/// <summary>
		/// 依溫度算出的聲速與計數值算出各感測器到觸控點的距離
		/// </summary>
		/// <param name="s1">感測器1的計數值</param>
		/// <param name="s2">感測器2的計數值</param>
		/// <param name="s3">感測器3的計數值</param>
		/// <param name="s4">感測器4的計數值</param>
		/// <param name="tmp">溫度計讀到的溫度</param>
		private void SensorDataSet_re( int s1, int s2, int s3, int s4, double tmp ) {
			// One length per count for all sensors, from temperature alone, so _dBcvs and _sp play
			// no part. At 20 degrees it is (331.5 + 12.2) * 0.00066 = 0.226842, so a count of 1000
			// gives a radius of about 226.8. The tick fields are left as they were.
			double tick = ( 331.5 + ( tmp * 0.61 ) ) * 0.00066;

			_sensor[ 0 ].r = tick * s1;
			_sensor[ 1 ].r = tick * s2;
			_sensor[ 2 ].r = tick * s3;
			_sensor[ 3 ].r = tick * s4;

			_data[ 0 ] = s1;
			_data[ 1 ] = s2;
			_data[ 2 ] = s3;
			_data[ 3 ] = s4;

		}
		/// <summary>
		/// 實驗用公式，使用前請詢問現在的實驗結果是否可行。
		/// </summary>
		private void SensorRevistion() {
			double A, B, C, D;
			double E1, E2, E3, E4;
			E1 = _sensor[ 0 ].r;
			E2 = _sensor[ 1 ].r;
			E3 = _sensor[ 2 ].r;
			E4 = _sensor[ 3 ].r;

			// Adds a quadratic of each radius to that radius, clamped so no radius shrinks. The
			// quadratic is negative below about 27.8, so shorter radii stay unchanged, while r =
			// 100 gains 0.3 + 0.13 - 0.0593 = 0.3707.
			A = 3E-05 * ( E1 * E1 ) + 0.0013 * E1 - 0.0593;
			B = 3E-05 * ( E2 * E2 ) + 0.0013 * E2 - 0.0593;
			C = 3E-05 * ( E3 * E3 ) + 0.0013 * E3 - 0.0593;
			D = 3E-05 * ( E4 * E4 ) + 0.0013 * E4 - 0.0593;

			if( A < 0 )
				A = 0;
			if( B < 0 )
				B = 0;
			if( C < 0 )
				C = 0;
			if( D < 0 )
				D = 0;

			_sensor[ 0 ].r = E1 + A;
			_sensor[ 1 ].r = E2 + B;
			_sensor[ 2 ].r = E3 + C;
			_sensor[ 3 ].r = E4 + D;

		}
		/// <summary>
		/// 設定radius_offset
		/// </summary>
		private void RadiusRevision() {
			double x;
			// a to d are the gaps between the edge length and the radius sum for each pair of
			// sensors on one edge. e and f compare opposite corners with radius_offset_min, which
			// is 0, so they stay at or below 0 for non-negative radii.
			double a = _target.y - ( _sensor[ 1 ].r + _sensor[ 0 ].r );
			double b = _target.y - ( _sensor[ 2 ].r + _sensor[ 3 ].r );
			double c = _target.x - ( _sensor[ 2 ].r + _sensor[ 1 ].r );
			double d = _target.x - ( _sensor[ 3 ].r + _sensor[ 0 ].r );
			double e = radius_offset_min - ( _sensor[ 0 ].r + _sensor[ 2 ].r );
			double f = radius_offset_min - ( _sensor[ 1 ].r + _sensor[ 3 ].r );

			if( a > c )
				x = a;
			else
				x = c;

			if( b > x )
				x = b;

			if( d > x )
				x = d;

			if( e > x )
				x = e;

			if( f > x )
				x = f;

			// Half of the largest gap plus 0.01 is added to both radii of a pair, so that pair's
			// circles overlap slightly. With height 400 and radii 150 and 200, a = 50 gives 25.01,
			// and the radii then sum to 400.02. If no gap is positive, no offset is needed.
			if( x > 0 ) {
				radius_offset = ( x / 2 ) + 0.01;
			} else {
				radius_offset = 0.0;
			}

		}
		/// <summary>
		/// 初始化節點邊界
		/// </summary>
		private void InternalNodal4Point( Coords[] coords, double r ) {
			// 1, 2, 3, 4
			coords[ 0 ] = NodalPoint( 0, 1, 0, r );     // 以0:0 和 1:1 交會，設置當下的修正半徑，計算A感測點區域的邊緣 x, y
			// Each pair shares an edge of the rectangle. The third argument tells NodalPoint which
			// edge it is, and so which of the two crossings lies inside.
			coords[ 1 ] = NodalPoint( 1, 2, 1, r );     // 以1:1 和 2:2 交會，設置當下的修正半徑，計算B感測點區域的邊緣 x, y
			coords[ 2 ] = NodalPoint( 2, 3, 2, r );     // 以2:2 和 3:3 交會，設置當下的修正半徑，計算C感測點區域的邊緣 x, y
			coords[ 3 ] = NodalPoint( 3, 0, 3, r );     // 以3:3 和 0:0 交會，設置當下的修正半徑，計算D感測點區域的邊緣 x, y
		}

		/// <summary>
		/// 計算單一邊界座標
		/// </summary>
		/// <param name="a">設定感測器0號</param>
		/// <param name="b">感測器1號</param>
		/// <param name="c">設定型態類型0~3</param>
		/// <param name="d">設定半徑</param>
		/// <returns>邊界座標</returns>
		private Coords NodalPoint( int a, int b, int c, double d ) {
			// Two-circle crossing with both radii widened by d. The chord lies l = (D² + ra² -
			// rb²) / (2D) from sensor a along the line between the centres, and the two candidates
			// sit sqrt(ra² - l²) to either side. The absolute value keeps the root real when the
			// circles do not meet, so a point is still returned. Example: sensors at (0,0) and
			// (0,400) with radius 250 each give D = 400, l = 200, a side offset of 150, and
			// candidates (150, 200) and (-150, 200).
			Coords coord;

			double _distanceX = _sensor[ b ].x - _sensor[ a ].x;
			double _distanceY = _sensor[ b ].y - _sensor[ a ].y;
			double _distance = Math.Sqrt( ( _distanceX * _distanceX ) + ( _distanceY * _distanceY ) );
			double _circleOfA = ( _sensor[ a ].r + d ) * ( _sensor[ a ].r + d );
			double _circleOfB = ( _sensor[ b ].r + d ) * ( _sensor[ b ].r + d );
			double _distanceToChord = ( ( _distance * _distance ) + ( _circleOfA - _circleOfB ) ) / ( 2.0 * _distance );
			double _P1x = _sensor[ a ].x + ( ( _distanceX ) * ( _distanceToChord ) ) / _distance + ( ( _distanceY ) / ( _distance ) * Math.Sqrt( Math.Abs( _circleOfA - ( _distanceToChord ) * ( _distanceToChord ) ) ) );
			double _P1y = _sensor[ a ].y + ( ( _distanceY ) * ( _distanceToChord ) ) / _distance - ( ( _distanceX ) / ( _distance ) * Math.Sqrt( Math.Abs( _circleOfA - ( _distanceToChord ) * ( _distanceToChord ) ) ) );
			double _P2x = _sensor[ a ].x + ( ( _distanceX ) * ( _distanceToChord ) ) / _distance - ( ( _distanceY ) / ( _distance ) * Math.Sqrt( Math.Abs( _circleOfA - ( _distanceToChord ) * ( _distanceToChord ) ) ) );
			double _P2y = _sensor[ a ].y + ( ( _distanceY ) * ( _distanceToChord ) ) / _distance + ( ( _distanceX ) / ( _distance ) * Math.Sqrt( Math.Abs( _circleOfA - ( _distanceToChord ) * ( _distanceToChord ) ) ) );

			double _rePx, _rePy;

			// Keeps the candidate toward the inside of the rectangle. That means larger x on the x
			// = 0 edge (c = 0, so (150, 200) in the example), smaller y on the y = Y edge, smaller
			// x on the x = X edge and larger y on the y = 0 edge. Two sensors at the same place
			// give D = 0 and NaN coordinates.
			if( c == 0 ) {
				if( _P1x >= _P2x ) {
					_rePx = _P1x;
					_rePy = _P1y;
				} else {
					_rePx = _P2x;
					_rePy = _P2y;
				}
			} else if( c == 1 ) {
				if( _P1y >= _P2y ) {
					_rePx = _P2x;
					_rePy = _P2y;
				} else {
					_rePx = _P1x;
					_rePy = _P1y;
				}
			} else if( c == 2 ) {
				if( _P1x >= _P2x ) {
					_rePx = _P2x;
					_rePy = _P2y;
				} else {
					_rePx = _P1x;
					_rePy = _P1y;
				}
			} else {
				if( _P1y >= _P2y ) {
					_rePx = _P1x;
					_rePy = _P1y;
				} else {
					_rePx = _P2x;
					_rePy = _P2y;
				}
			}
			coord.x = _rePx;
			coord.y = _rePy;
			return coord;
		}

		/// <summary>
		/// 使用point_distance分別計算4個節點與相鄰節點的距離
		/// </summary>
		/// <param name="coords">節點座標</param>
		private void InternalPointsDistance( Coords[] coords ) {
			point_distance[ 0 ] = PointsDistance( coords[ 0 ], coords[ 1 ] );
			point_distance[ 1 ] = PointsDistance( coords[ 1 ], coords[ 2 ] );
			point_distance[ 2 ] = PointsDistance( coords[ 2 ], coords[ 3 ] );
			point_distance[ 3 ] = PointsDistance( coords[ 3 ], coords[ 0 ] );
		}
		/// <summary>
		/// 求兩點之間的距離。
		/// </summary>
		/// <param name="a">第一點座標</param>
		/// <param name="b">第二點座標</param>
		/// <returns>相距</returns>
		private double PointsDistance( Coords a, Coords b ) {
			double X = b.x - a.x;
			double Y = b.y - a.y;
			return Math.Sqrt( ( X * X ) + ( Y * Y ) );
		}
		/// <summary>
		/// 求線段ab與線段cd的交點，沒有交點時回傳(-1, -1)
		/// </summary>
		private Coords IntersectPoint2D( Coords a, Coords b, Coords c, Coords d ) {
			Coords _temp;
			double numer, denom;
			// Parametric form: the crossing is a + ua(b - a), with ua = numer_a / denom along ab
			// and ub along cd. A zero denom means the lines are parallel.
			denom = ( d.y - c.y ) * ( b.x - a.x ) - ( d.x - c.x ) * ( b.y - a.y );
			if( denom == 0 ) {
				_temp.x = -1;
				_temp.y = -1;
				return _temp;
			}
			double numer_a = ( d.x - c.x ) * ( a.y - c.y ) - ( d.y - c.y ) * ( a.x - c.x );
			double numer_b = ( b.x - a.x ) * ( a.y - c.y ) - ( b.y - a.y ) * ( a.x - c.x );
			numer = numer_a / denom;
			denom = numer_b / denom;
			// Both parameters must lie in [0, 1] for the crossing to be on both segments; denom is
			// reused here to hold ub. Example: a(0,0), b(2,2), c(0,2), d(2,0) give denom -8, ua =
			// ub = 0.5 and the point (1,1).
			if( ( numer < 0 ) || ( numer > 1 ) || ( denom < 0 ) || ( denom > 1 ) ) {
				_temp.x = -1; _temp.y = -1;
				return _temp;
			}

			if( ( numer_a == 0 ) && ( numer_b == 0 ) ) {
				_temp.x = -1;
				_temp.y = -1;
				return _temp;
			}
			_temp.x = a.x + numer * ( b.x - a.x );
			_temp.y = a.y + numer * ( b.y - a.y );
			return _temp;
		}
		/// <summary>
		/// 求出四點外接矩形的中心點
		/// </summary>
		/// <param name="a">第一個點位置</param>
		/// <param name="b">第二個點位置</param>
		/// <param name="c">第三個點位置</param>
		/// <param name="d">第四個點位置</param>
		/// <returns>四點外接矩形的中心點</returns>
		private Coords EstimatePoint( Coords a, Coords b, Coords c, Coords d ) {
			Coords _temp;
			double min_x = a.x, max_x = a.x;
			double min_y = a.y, max_y = a.y;
			if( min_x > b.x )
				min_x = b.x;
			if( min_x > c.x )
				min_x = c.x;
			if( min_x > d.x )
				min_x = d.x;

			if( max_x < b.x )
				max_x = b.x;
			if( max_x < c.x )
				max_x = c.x;
			if( max_x < d.x )
				max_x = d.x;

			// Max minus half the span is the midpoint of the x range; y is handled the same way
			// below.
			_temp.x = max_x - ( ( max_x - min_x ) / 2 );

			if( min_y > b.y )
				min_y = b.y;
			if( min_y > c.y )
				min_y = c.y;
			if( min_y > d.y )
				min_y = d.y;

			if( max_y < b.y )
				max_y = b.y;
			if( max_y < c.y )
				max_y = c.y;
			if( max_y < d.y )
				max_y = d.y;

			_temp.y = max_y - ( ( max_y - min_y ) / 2 );

			return _temp;
		}

		/// <summary>
		/// Reads _temp_hit_3, so the result reflects only the last FiguresStart. The distances are
		/// in mm, like the corner coordinates.
		/// </summary>
		public void BackCalculationInternalPointsDistance() {
			/* 回推4個感測器位置至觸碰點的距離 */
			backCalculationDistance[ 0 ] = PointsDistance( _cAPoint, _temp_hit_3 );
			backCalculationDistance[ 1 ] = PointsDistance( _cBPoint, _temp_hit_3 );
			backCalculationDistance[ 2 ] = PointsDistance( _cCPoint, _temp_hit_3 );
			backCalculationDistance[ 3 ] = PointsDistance( _cDPoint, _temp_hit_3 );
		}

		/// <summary>
		/// Overwrites all four speeds with a power curve that rises very slowly with distance: 100
		/// mm gives about 343.1.
		/// </summary>
		public void BackCalculationBcvs() {
			/* 透過不同的位置, 求出回推的聲速值 */
			for( int i = 0; i < 4; i++ ) {
				_dBcvs[ i ] = NewSoundSpeedCheckTestCode( backCalculationDistance[ i ] );
			}
		}

		/// <summary>
		/// A quadratic in nested form: d = 100 gives (0.64 - 2.235) * 100 + 568.93 = 409.43.
		/// </summary>
		private double BackCalculationShort( double d ) {
			return ( ( 0.0064 * d - 2.235 ) * d + 568.93 );
		}

		/// <summary>
		/// A cubic in nested form: d = 100 gives ((-0.00007 + 0.001) * 100 - 0.4675) * 100 + 436 =
		/// 398.55.
		/// </summary>
		private double BackCalculationLong( double d ) {
			return ( ( ( -0.0000007 * d + 0.001 ) * d - 0.4675 ) * d + 436.00 );
		}

		private double NewSoundSpeedCheckTestCode( double d ) {
			return ( 334.630 * Math.Pow( d, 0.0054 ) );
		}

		/// <summary>
		/// A power curve like NewSoundSpeedCheckTestCode but with a larger exponent: d = 25 gives
		/// about 355.9.
		/// </summary>
		private double NewSoundSpeedTempCheckTestCode( double d ) {
			return ( 273.770 * Math.Pow( d, 0.0815 ) );
		}

		/// <summary>
		/// 將螢幕上的pixel座標轉換為mm
		/// </summary>
		/// <param name="x">X座標，單位為pixel</param>
		/// <param name="y">Y座標，單位為pixel</param>
		/// <returns>轉換後的座標，單位為mm</returns>
		public double[] TestCode_c( int x, int y ) {
			// Inverse of the mm-to-pixel step in FiguresStart: 200 px at 0.5 mm per pixel is 100
			// mm.
			return new double[ 2 ] { x * _const_pixel2mm.x, y * _const_pixel2mm.y };
		}

		/// <summary>
		/// A感測器計數為0時，依溫度設定各感測器聲速
		/// </summary>
		private void C1ZeroTempSpeed() {
			// Reads the temp field, so NewFiguresStart must set it first. At 25 degrees, speed 0
			// is -3.8125 + 19.575 + 332.56 = 348.3225.
			_dBcvs[ 1 ] = 355;
			_dBcvs[ 0 ] = -0.0061 * ( temp * temp ) + 0.783 * temp + 332.56;
			_dBcvs[ 3 ] = -0.0256 * ( temp * temp ) + 2.0768 * temp + 312.34;
			_dBcvs[ 2 ] = 348;
		}
		/// <summary>
		/// B感測器計數為0時，依溫度設定各感測器聲速
		/// </summary>
		private void C2ZeroTempSpeed() {
			_dBcvs[ 1 ] = -0.0083 * ( temp * temp ) + 0.7377 * temp + 340.96;
			_dBcvs[ 0 ] = 355;
			_dBcvs[ 3 ] = -0.0063 * ( temp * temp ) + 0.624 * temp + 340.62;
			_dBcvs[ 2 ] = -0.0174 * ( temp * temp ) + 1.449 * temp + 326.66;
		}
		/// <summary>
		/// C感測器計數為0時，依溫度設定各感測器聲速
		/// </summary>
		private void C3ZeroTempSpeed() {
			_dBcvs[ 1 ] = -0.0214 * ( temp * temp ) + 1.6685 * temp + 323.46;
			_dBcvs[ 0 ] = 353;
			_dBcvs[ 3 ] = 355;
			_dBcvs[ 2 ] = -0.0214 * ( temp * temp ) + 1.7077 * temp + 322.95;
		}
		/// <summary>
		/// D感測器計數為0時，依溫度設定各感測器聲速
		/// </summary>
		private void C4ZeroTempSpeed() {
			// Three speeds share one quadratic: at 25 degrees it is 28.8125 - 55.94 + 373.62 =
			// 346.4925.
			_dBcvs[ 1 ] = _dBcvs[ 0 ] = _dBcvs[ 3 ] = ( 0.0461 * ( temp * temp ) - 2.2376 * temp + 373.62 );
			_dBcvs[ 2 ] = 355;
		}
		/// <summary>
		/// 呼叫此功能來設定要特別調整某個感測器的速度。
		/// </summary>
		/// <param name="a">調整A接收器聲速</param>
		/// <param name="b">調整B接收器聲速</param>
		/// <param name="c">調整C接收器聲速</param>
		/// <param name="d">調整D接收器聲速</param>
		public void SetSpeedOffset( double a, double b, double c, double d ) {
			// Replaces all four adjustments at once; nothing is added to earlier values.
			_dOffsetA = a;
			_dOffsetB = b;
			_dOffsetC = c;
			_dOffsetD = d;
		}
		#endregion
	}
}
