/*
 * Stores precomputed spin results grouped by ResultType, each as a comma-joined position string
 * with a payout multiple, optional extra data and a selection weight. Results are gathered through
 * AddResult, Append or the raw-line readers. ApplyWeights sets each weight from its multiple, and
 * GetResult draws at random in proportion to weight. WriteToFile and ReadFromFile save and load
 * the collection as gzipped ASCII lines.
 */
using System;
using System.Collections.Generic;

using System.Text;

using System.IO;

using ICSharpCode.SharpZipLib.GZip;

namespace Engine
{
	//imbalance starts appearing at 2-3k results in some cases
	// 100 results is the balance line, appears to be more balanced and not hit timeout errors while initializing
	// to fix the imbalance, only a single result per position string is kept in a type
	public class MachineResultCollection
	{
		public Dictionary< ResultType, List< WeightedResultString > > Results = new Dictionary< ResultType, List< WeightedResultString > >();

		public MachineResultCollection()
		{
			// Every ResultType gets an empty list up front, assuming the enum's values run 0 to
			// N-1 with no gaps, so lookups by type never miss.
			for (int i = 0; i < Enum.GetValues(typeof(ResultType)).Length; ++i)
			{
				Results[(ResultType)i] = new List<WeightedResultString>();
			}
		}

		//hard caps the total number of results stored per type
		public static int MAX_OF_A_TYPE = 100;

		public void AddResult( ResultType type, List< int > pos, float multiple,  string extraData = null)
		{
			if (Results [type].Count >= MAX_OF_A_TYPE) {
				return;
			}
			// build the position string
			string posString = "";

			// Positions [3, 0, 7] become "3,0,7". A string already stored for this type is
			// dropped, and once the type holds MAX_OF_A_TYPE entries every further call is
			// ignored.
			foreach( int p in pos )
			{
				if ( posString != "" )
				{
					posString += ",";
				}

				posString += p.ToString();
			}

			if (Results [type].Find (r => r.ResultString == posString) == null) {
				Results [type].Add (new WeightedResultString () { 
					ResultString = posString, 
					Multiple = multiple, 
					ExtraData = extraData
				});
			}
		}

		public WeightedResultString GetResult( ResultType type, Random Rand )
		{
			if ( Results[ type ].Count > 0 )
			{
				// sum the weights
				float weightSum = 0.0f;

				foreach ( WeightedResultString wr in Results[ type ] )
				{
					weightSum += wr.Weight;
				}

				// Subtracting weights walks the cumulative sum: with weights 1, 2, 1 and a draw of
				// 2.5, r becomes 1.5 and then -0.5, which picks the second.
				float r = (float) Rand.NextDouble() * weightSum;
				WeightedResultString resultItem = null;

				foreach ( WeightedResultString wr in Results[ type ] )
				{
					r -= wr.Weight;

					if ( r <= 0.0f )
					{
						resultItem = wr;
						break;
					}
				}

				// just return the first item
				if ( resultItem == null )
				{
					resultItem = Results[ type ][ 0 ];
				}
				return resultItem;
			}
			else
			{
				// An empty type falls back to LossWin results; an empty LossWin list returns null
				// rather than recursing again.
				return type == ResultType.LossWin ? null : GetResult(ResultType.LossWin, Rand);
			}         
		}

		public void Append( MachineResultCollection subCollection )
		{
			foreach ( KeyValuePair< ResultType, List< WeightedResultString >> kvp in subCollection.Results )
			{
				// Entries are added as-is, without the per-type cap or the duplicate check that
				// AddResult applies.
				Results[ kvp.Key ].AddRange( kvp.Value );
			}
		}

		public void AddCustomEntries(string path)
		{
			// Reads an uncompressed text file with one entry per line, in the same format
			// WriteToFile writes.
			using (var fileStream = new FileStream (path, FileMode.Open))
			{
				var reader = new StreamReader( fileStream ); 
				while ( reader.Peek() >= 0 )
				{
					string dataEntry = reader.ReadLine();
					AddWeightedResultStringFromRawData ( dataEntry );

				}

			}

		}

		public void WriteToFile( string path )
		{
			ASCIIEncoding Encoding = new ASCIIEncoding();

			using ( FileStream baseStream = new FileStream( path, FileMode.Create ) )
			{
				using ( GZipOutputStream zippedStream = new GZipOutputStream( baseStream ) )
				{
					for ( int i = 0; i < Enum.GetValues( typeof( ResultType ) ).Length; ++i )
					{
						foreach ( WeightedResultString wr in Results[ (ResultType) i ] )
						{
							// Each line is type:weight:positions, plus :extra when set, for
							// example 2:0.5:3,0,7; the multiple is not written.
							string dataItem = "" + i + ":" + wr.Weight + ":" + wr.ResultString + ( wr.ExtraData == null ? "" : ( ":"+wr.ExtraData ) ) + "\n";

							byte[] dataBytes = Encoding.GetBytes( dataItem );
							zippedStream.Write( dataBytes, 0, dataBytes.Length );
						}
					}
				}
			}
		}

		public void ReadFromFile( Stream fileStream )
		{
			using ( GZipInputStream zippedStream = new GZipInputStream( fileStream ) )
			{
				var reader = new StreamReader( zippedStream ); 
				while ( reader.Peek() >= 0 )
				{
					string dataEntry = reader.ReadLine();
					AddWeightedResultStringFromRawData ( dataEntry );

				}
			}
		}

		public void AddWeightedResultStringFromRawData(string data)
		{
			// Expects that format: fewer than three fields throws, and a fourth field becomes
			// ExtraData. Multiple is not read, so loaded entries keep whatever a new
			// WeightedResultString starts with.
			string[] parts = data.Split( new char[] { ':' } );

			ResultType type = (ResultType) Convert.ToInt32( parts[ 0 ] );
			string extra = null;
			if ( parts.Length >= 4 )
			{
				extra = parts[ 3 ];
			}

			Results[ type ].Add( 
				new WeightedResultString()
				{
					Weight = (float) Convert.ToDouble( parts[ 1 ] ),
					ResultString = parts[ 2 ],
					ExtraData = extra
				}
			);
		}

		public void ApplyWeights()
		{

			// Two passes: first count how many results share each half-unit multiple bucket per
			// type, then divide each curve weight by that count, so a crowded bucket is not picked
			// more often than a sparse one.
			Dictionary<ResultType, Dictionary<float,float>> buckets = new  Dictionary<ResultType, Dictionary<float, float>> ();
			//count the buckets
			for (int i = 0; i < Enum.GetValues (typeof(ResultType)).Length; ++i) {

				ResultType type = (ResultType) i;
				buckets [type] = new Dictionary<float, float> ();
				Dictionary<float,float> bucketCount = buckets [type];

				foreach ( WeightedResultString wr in Results[ type ] )
				{
					float m = CalcMultipleBucket (wr.Multiple);
					if (bucketCount.ContainsKey(m)) {
						bucketCount [m] += 1.0f;
					} else {
						bucketCount [m] = 1.0f;
					}

				}
			}

			//now apply weights
			for (int i = 0; i < Enum.GetValues (typeof(ResultType)).Length; ++i) {
				ResultType type = (ResultType) i;

				foreach ( WeightedResultString wr in Results[ type ] ) {
					// Types not listed in the switch, such as LossWin, keep weight 1.
					float weight = 1f;

					switch (type) {
						case ResultType.StandardWin:
						case ResultType.StandardWinWAnticipatedBonus:
						case ResultType.StandardWinWAnticipatedFreespin:
						case ResultType.StandardWinWithWilds:
						//e^(-0.6x + 0.5), shared among the results in the same bucket
						{
							float m = CalcMultipleBucket (wr.Multiple);

							// Example: multiple 1.3 falls in bucket 1.0; e^(-0.78+0.5) is about
							// 0.756, and with two results in that bucket each gets about 0.378.
							weight = (float)Math.Exp (-0.6 * wr.Multiple + 0.5) / buckets [type] [m];


							break;
						}
						case ResultType.BigWin:
						case ResultType.BigWinWAnticipatedBonus:
						case ResultType.BigWinWAnticipatedFreespin:
						case ResultType.BigWinWithWilds:
						case ResultType.StandardHighWin:
						case ResultType.StandardHighWinWAnticipatedBonus:
						case ResultType.StandardHighWinWAnticipatedFreespin:
						case ResultType.StandardHighWinWithWilds:
						//e^(-0.2x + 0.5), shared among the results in the same bucket
						{
							float m = CalcMultipleBucket (wr.Multiple);

							weight = (float)Math.Exp (-0.2 * wr.Multiple + 0.5) / buckets [type] [m];

							break;
						}
					}

					wr.Weight = weight;
				}	
			}



		}

		public float CalcMultipleBucket(float multiple)
		{
			// Rounds down to the nearest 0.5: 2.7 gives floor(5.4)/2 = 2.5.
			return (float) Math.Floor (multiple * 2.0f) / 2.0f;
		} 

		public float GetWeightedRTP(ResultType type)
		{
			float win = 0.0f;
			float count = 0.0f;
			foreach (WeightedResultString wr in Results[type] )
			{
				win += wr.Multiple * wr.Weight;
				count += wr.Weight;
			}

			// Weight-averaged multiple; an empty type or all-zero weights give 0/0, which is NaN
			// for floats.
			return win/count;

		}


	}
}
