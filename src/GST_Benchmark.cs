/*
 * Picks a graphics level from 1 to 4 by measuring frame rate, with each level above 1 pushing the
 * camera's far clip and every layer's cull distance further (140, 150, 160), and saves the level
 * as iQuality in PlayerPrefs. StartBenchmark either replays a saved level through
 * PreDefinedBenchmark or, after a one-second wait, runs the Benchmark state each frame through
 * Update. Either way, EndBenchmark reports through the callback, applies a final distance of 135
 * and removes this component.
 */
using UnityEngine;
using System.Collections;

public class GST_Benchmark : MonoBehaviour
{
    public GUIText text;
    public float fUpdateInterval = 0.5F;
    public float fRestInterval = 1.0f;
    

    public Transform trsfBenchmarkObjs;
    public Transform[] trsfHighObjs;
    public Transform[] trsfMediumObjs;


    private delegate void FState();
    private FState StateMethod;

    private float[] tCurLayersCullDistances;
    private int iCurLayerDistance;

    public float[] tLayersCullDistancesLow;

    public bool bSetFogDistance;

	private Delegates.FunctionCallBackBenchmark fctDelegate;

	private Camera camCamera; 

	private bool bMaxQualityReached = false;
	
    private int iFrames = 0;
    private float fAccum = 0;
    private float fTimeleft;
    private float fFPS;
    private int iQuality = 0;

    private bool bIsPredefinedBench;

    private enum eCullingDistanceMode
    {
        Medium,
        High
    }
    public void StartBenchmark(Delegates.FunctionCallBackBenchmark _fctDelegate, Camera _camCamera)
	{

		// Both branches cap the frame rate at 60; only web players also turn off vSync.
		if (    Application.platform != RuntimePlatform.OSXWebPlayer && Application.platform != RuntimePlatform.WindowsWebPlayer
			 )
		{
			Application.targetFrameRate = 60;
		} 
		else
		{
			Application.targetFrameRate = 60;
			QualitySettings.vSyncCount = 0;
		}
        // A value of -1 means no level has been saved, which triggers a real measurement.
        int iSavedQuality = PlayerPrefs.GetInt("iQuality", -1);

        fctDelegate = _fctDelegate;
        camCamera = _camCamera;
        if (fctDelegate == null)
        {
            Debug.LogError("Call back non passée en lien dans le startbenchmark");
        }
        if(camCamera == null)
        {
            Debug.LogError("Caméra non passée en lien dans le startbenchmark");
        }
        // Working copy of the low distances for Unity's 32 layers; tLayersCullDistancesLow needs
        // at least 32 entries.
        tCurLayersCullDistances = new float[32];
        for (int iCnt = 0; iCnt < 32; ++iCnt)
        {
            tCurLayersCullDistances[iCnt] = tLayersCullDistancesLow[iCnt];
        }

		if(iSavedQuality == -1)
        {
            StartCoroutine(DelayedEnterBenchmark());
        }
        else
        {          
            
            bIsPredefinedBench = true;
            PreDefinedBenchmark(iSavedQuality);
        }
    }

    IEnumerator DelayedEnterBenchmark()
    {
        yield return new WaitForSeconds(1.0f);
        StateMethod = new FState(EnterBenchmark);
    }

    private void IncreaseQuality(int _iQuality, bool _bIncrease)
    {
		switch(_iQuality)
        {
            case 4:
                if (_bIncrease)
                {
                    SetCullingDistance(160);
                }
                else
                {
                    SetCullingDistance(150);
                }
				// Level 4 is the top, so the next passing measurement ends the benchmark.
				bMaxQualityReached = true;
                break;
            case 3:
                if (_bIncrease)
                {
                    SetCullingDistance(150);
                }
                else
                {
                    SetCullingDistance(140);
                }
                break;
            case 2:
                if (_bIncrease)
                {
                    SetCullingDistance(140);
                }
                else
                {
                    SetCullingDistance(130);
                }
                break;
            case 1:
                SetCullingDistance(130);
                break;
            default:
                break;
        }
    }
    
    private void SetCullingDistance(int _iDistance)
    {
        // When a saved level is replayed, the camera is left alone and only the fog changes.
        if (!bIsPredefinedBench)
        {
            camCamera.farClipPlane = _iDistance;
            // Distances move by the change from the last call. iCurLayerDistance starts at 0, so
            // the first call adds its whole value (for example 140) to each low distance, and a
            // later 150 adds 10.
            int iDiff = _iDistance - iCurLayerDistance;
            iCurLayerDistance = _iDistance;
            for (int iCnt = 0; iCnt < 32; ++iCnt)
            {
                tCurLayersCullDistances[iCnt] += iDiff;
            }
            camCamera.layerCullDistances = tCurLayersCullDistances;
        }
        if(bSetFogDistance)
        {
            // Fog ends just inside the clip distance: at 160, fog runs from 140 to 155.
            RenderSettings.fogStartDistance = _iDistance - 20;
            RenderSettings.fogEndDistance = _iDistance - 5;
        }
    }
    
    private void PreDefinedBenchmark(int _iQuality)
    {
        // Steps through every level up to the saved one, as the live benchmark would.
        for (int iCnt = 1; iCnt <= _iQuality; ++iCnt)
        {
            IncreaseQuality(iCnt, true);
        }
        iQuality = _iQuality;
        EndBenchmark();
    }
    
    private void ActivateObjsClass(int _iTypes, bool _b)
    {
        Transform[] trsfObj = null;
        // 0 selects the high objects and 1 the medium; any other value logs an error.
        switch(_iTypes)
        {
            case 0:
                trsfObj = trsfHighObjs;
                break;
            case 1:
                trsfObj = trsfMediumObjs;
                break;
            default:
                break;
        }
        if(trsfObj != null)
        {
            foreach (Transform trsf in trsfObj)
            {
                trsf.gameObject.SetActive(_b);
            }
        }
        else
        {
            Debug.LogError("Les groupe d'objets medium ou high n'ont pas été attribué dans l'inspector");
        }
    }
    
    private void ComputeFPS()
    {
        // iFrames is at least 1 here, since the frame that ends the interval was counted.
        fFPS = fAccum / iFrames;
        fTimeleft = fUpdateInterval + fRestInterval;

        fAccum = 0.0F;
        iFrames = 0;
    }
    
    // Use this for initialization
    void Awake()
    {
        StateMethod = new FState(EnterIdle);
    }
    
    // Update is called once per frame
    void Update ()
    {
        StateMethod.Invoke();
    }
    
    void EnterIdle()
    {
        StateMethod = new FState(Idle);
    }
    
    void Idle()
    {

    }
    
    void EnterBenchmark()
    {
        iQuality = 1;
		bMaxQualityReached = false;
        // Each interval waits fRestInterval for new settings to settle, then samples frames for
        // fUpdateInterval. With the defaults, that is 1 s of rest and then 0.5 s of samples.
        fTimeleft = fUpdateInterval + fRestInterval;
        StateMethod = new FState(Benchmark);
    }
    
    void Benchmark()
    {
        PlayerPrefs.SetInt("iQuality", iQuality);
        
        // Decomptage du temps
        fTimeleft -= Time.deltaTime;



		if (fTimeleft < fUpdateInterval)
		{		
			// Sums per-frame fps: 30 frames at 1/60 s each sum to 1800, an average of 60.
			fAccum += Time.timeScale / Time.deltaTime;
			++iFrames;
			// Fin de l'intervalle
			if (fTimeleft <= 0)
			{
				// Calcul des fps et remise a zero des compteurs
				ComputeFPS();
            
				// Si le fps est correct et que l'utilisateur n'est pas actuellement au framerate min
				if (fFPS > 52f)
				{
					// Si le fps est minimal ou que l'utilisateur est deja au meilleur framerate possible
					if (bMaxQualityReached)
					{
						// Fin du Benchmark, il vient de toucher son meilleur framerate
						EndBenchmark();
					}
					else
					{
						// Above 52 fps, the next level is applied and measured in a fresh
						// interval.
						++iQuality;
						IncreaseQuality(iQuality, true);
					}
				}
				else
				{
					bMaxQualityReached = true;
					// S'il est a la qualité min, on termine le benchmark
					if (iQuality == 1)
					{
						EndBenchmark();

					} 
					else
					{
						// On redescends un cran en priorité des details graphique et on termine le benchmark
						--iQuality;
						// The stored level drops by one; EndBenchmark then sets the same final
						// distance for every level.
						EndBenchmark();   
                    }
				}
			}
		}
	}
    
    void EndBenchmark()
    {
        PlayerPrefs.SetInt("iQuality", iQuality);
        
        // Reported as success in every outcome.
        fctDelegate(true);
        // Runs after the callback and replaces the level's distance with 135, shifting the layers
        // to match.
        SetCullingDistance(135);
       

        // Removing the component stops Update, so the state machine ends here.
        Destroy(gameObject.GetComponent<GST_Benchmark>());
    }
    
    
}
