using UnityEngine;

public class GST_DifficultyManager : MonoBehaviour {

	
	int iLevel = 0; // Current Level where it is placed in the array
	int [] tiCurDifficultyBlock; // Array to know how many difficulty are choice from
	public AdditionnalCollection.int2DArray [] tiDifficultyTab; // Array of Array to chose from per level
	public AdditionnalCollection.int2DArray [] tiNbObstaclePerBlockTab; // Array to store how many obstacles can be placed in a block, per block type
	
	public AdditionnalCollection.DifficultyByBlockDistance [] tDifficultyByNbBlock;
	public AdditionnalCollection.int2DArray [] tiDifficultyTabForced; // Array of Array to chose from per level
	
	// Variables pour le système de generation de bloques
	int iCurDifficultyByNbBlock;
	int iNbCreatedBlock;
	
	
	
	public int iCurDifficulty;
	
	
	
	
	
	

	/// <summary>
	/// ReInit our manager
	/// </summary>
	public void ReInit()
	{
		iCurDifficulty = 0;
		iNbCreatedBlock = 0;
		iCurDifficultyByNbBlock = 0;
	}
	
	public void BlockCreated()
	{
		iNbCreatedBlock++;
		// One level per 10 created blocks, capped at 4, e.g. 25 blocks gives level 2 and 50 or
		// more gives level 4.
		iLevel = Mathf.Clamp(iNbCreatedBlock/10,0,4);
	}
	
	/// <summary>
	/// Return the current global difficulty
	/// </summary>
	public int GetGlobaleDifficulty()
	{
		return iCurDifficulty;
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake () {
	
		// The level is 0 here, so the first distribution row of tiDifficultyTab is used.
		ComputeDifficulty();
	}	
	
	
	/// <summary>
	/// Function use to know in which array are we random
	/// </summary>
	void ComputeDifficulty()
	{
		tiCurDifficultyBlock = tiDifficultyTab[iLevel].element;
	}
	
	/// <summary>
	/// Updates the difficulty.
	/// </summary>
	public void UpdateDifficulty ()
	{
		// Moves to the first entry whose iNbBlock is at least the created block count. Entries
		// must be sorted by ascending iNbBlock, and the last one must cover every count reached,
		// or the index runs past the array.
		while (this.iNbCreatedBlock > tDifficultyByNbBlock[iCurDifficultyByNbBlock].iNbBlock)
		{
			iCurDifficultyByNbBlock++;
		}
	}
	
	/// <summary>
	/// Return the number of obstacles for the given block type at the current difficulty
	/// </summary>
	public int GetNbObstaclesPerBlock(AdditionnalCollection.eBlockType _eBlockType)
	{
		// Also stores the difficulty, so GetGlobaleDifficulty returns the value from the latest
		// call here and 0 after ReInit.
		iCurDifficulty = tDifficultyByNbBlock[iCurDifficultyByNbBlock].iDifficulty;
		// Each row of tiNbObstaclePerBlockTab is indexed by block type, so every row needs an
		// entry for every eBlockType value.
		return tiNbObstaclePerBlockTab[iCurDifficulty].element[(int)_eBlockType];
	}
	
	/// <summary>
	/// Return a random difficulty depending of the distribution of the current level
	/// </summary>
	int GetDifficulty()
	{
		// The integer overload excludes the upper bound, so the roll is 0 to 100 inclusive.
		int iRandom = Random.Range(0,101);
		
		int iOldMax = 0;
		
		int iIdx = 0, iCurMax = 0;
		
		foreach(int iWeight in tiCurDifficultyBlock)
		{
			// The weights add up cumulatively. With weights {50,30,20}, rolls 0-50 give 0, 51-80
			// give 1 and 81-100 give 2.
			iCurMax = iWeight+iOldMax;
			
			if (iRandom <= iCurMax)
				return iIdx;
			
			iIdx++;
			iOldMax = iCurMax;	
		}
		
		// Reached when the weights sum below the roll, or when the array is empty.
		return 0;
	}
}
