/*
 * Shows a queue of short texts next to a target on screen, one at a time, each fading in and out.
 * Start fills the queue, with tutorial texts first on a first run and then shuffled random texts.
 * Update shows the head of the queue once its time comes and pushes the first-shard text to the
 * front during the tutorial. LateUpdate keeps the label near the target. Activate pops the queue,
 * sets the timer from the new head and refills the queue when it runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class UIFloater : MonoBehaviour
{
    public GameObject target;

    private string cachedText;
    
    private TextMeshProUGUI text;

    public float randomTextAppearMinTime;
    public float randomTextAppearMaxTime;

    private float timeUntilShowText;

    private float _yOffset = 120;

    public List<FlavourText> startTutorialTexts;
    [Serializable]
    public struct FlavourText
    {
        public string text;
        public float delay;
        public bool delayIsRandom;
    }

    public FlavourText FoundFirstShardText;

    public List<FlavourText> RandomFlavourTexts = new List<FlavourText>();

    /// <summary>
    /// Pending texts, with the head at index 0; Update shows textQueue[0] and Activate then removes
    /// it.
    /// </summary>
    private List<FlavourText> textQueue = new List<FlavourText>();

    private bool tutorial;
    // Start is called before the first frame update
    void Start()
    {
        if (text == null)
        {
            text = GetComponentInChildren<TextMeshProUGUI>();
        }
        text.text = "";
        // The tutorial runs when the PlayerPrefs key is missing, or on every run in the editor;
        // the key is written at once, so a later launch skips it.
        if (!PlayerPrefs.HasKey("tutorial") || Application.isEditor)
        {
            Debug.Log("No tutorial, adding texts");
            textQueue.AddRange(startTutorialTexts);
            tutorial = true;
            SetTutorialTextsComplete();
        }

        
        int dCount = GameManager.instance.GetDeathCount();
        int sCount = GameManager.instance.GetShardCount();
        // Extra lines are built from GameManager counts: the death line needs at least 2 deaths,
        // and the shard line needs at least 2 shards and no tutorial.
        if (dCount>1)
        {
            FlavourText somethingToSay = new FlavourText();
            somethingToSay.text = $"I've been lost {dCount} times already...";
            RandomFlavourTexts.Add(somethingToSay);
        }

        if (sCount > 1&&!tutorial)
        {
            FlavourText somethingToSay = new FlavourText();
            somethingToSay.text = $"I have found {sCount} shards already";
            RandomFlavourTexts.Add(somethingToSay);
        }
        Randomize(ref RandomFlavourTexts);
        textQueue.AddRange(RandomFlavourTexts);
    }
     

    private void SetTutorialTextsComplete()
    {
        PlayerPrefs.SetInt("tutorial", 1);
    }

    private List<FlavourText> Randomize(ref List<FlavourText> texts)
    {
        // The list is shuffled by sorting on a fresh random Guid per item, then written back into
        // the same list, which is also returned.
        List<FlavourText> shuffledList = texts.OrderBy(a => Guid.NewGuid()).ToList();
        texts.Clear();
        texts.AddRange(shuffledList);
        return texts;
    }
    
    public void Activate(FlavourText somethingToSay)
    {
        // The text being shown was passed in as the head, so removing index 0 first makes the next
        // text the head, and its delay sets the timer.
        textQueue.RemoveAt(0);
        // When the removal empties the queue, the reshuffled random texts are added back and this
        // call returns without showing a text.
        if (textQueue.Count < 1)
        {
            Debug.Log("Randomizing at activate");
            Randomize(ref RandomFlavourTexts);
            textQueue.AddRange(RandomFlavourTexts);
            return;
        }

        // Example: with a fixed delay of 3 at Time.time 10, the next text is due after 13; with
        // delayIsRandom, a value from the min–max range replaces 3.
        timeUntilShowText = textQueue[0].delayIsRandom
            ? Time.time + UnityEngine.Random.Range(randomTextAppearMinTime, randomTextAppearMaxTime)
            : Time.time + textQueue[0].delay;
        text.text = somethingToSay.text; 
        Sequence s = DOTween.Sequence();
        text.color = new Color(1,1,1, 0f);
        s.Append(text.DOColor(new Color(1, 1, 1, 1f), 2));
        s.Append(text.DOColor(new Color(1f, 1f, 1f, 0f), 2)).OnComplete(() =>
        {
            text.text = "";
        });
        s.Play();
        text.gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
      int sCount = GameManager.instance.GetShardCount();
      // The tutorial flag drops on the first frame with exactly one shard, so the first-shard text
      // is inserted once, ahead of any queued text.
      if (tutorial && sCount == 1)
      {
          textQueue.Insert(0, FoundFirstShardText);
          tutorial = false;
      }
        
        // The timer starts at 0, so the first Update shows the head at once.
        if (Time.time > timeUntilShowText)
        {
            timeUntilShowText += 2; //sometimes textCalls gets added multiple times at the same time, breaking the queue - i think this is called once for each having a delay in the inspector
            Activate(textQueue[0]);
        }
        
       
        
    }
    
    private void LateUpdate()
    {
        if (target == null)
        {
            return;
        }


        Vector3 targetScreenPos = Camera.main.WorldToScreenPoint(target.transform.position);
        Vector3 posUIFloater = targetScreenPos;
        // The label stays at least 100 px from the left and right edges and between 50 px from the
        // bottom and 200 px from the top.
        posUIFloater.x = Mathf.Clamp(posUIFloater.x, 100, Camera.main.pixelWidth - 100);
        posUIFloater.y = Mathf.Clamp(posUIFloater.y, 50, Camera.main.pixelHeight-200);

        // Inside a 200 px margin, the label floats 120 px above the target. Otherwise it is drawn
        // at mid-height, e.g. y 540 on a 1080 px screen, at the clamped x.
        if (targetScreenPos.x < Camera.main.pixelWidth-200 && targetScreenPos.x > 200 &&
            targetScreenPos.y < Camera.main.pixelHeight-200 && targetScreenPos.y >200)
        {
            posUIFloater.y += _yOffset;
        }
        else
        {
            posUIFloater.y = Camera.main.pixelHeight / 2;
        }
        
        
        transform.position = posUIFloater;
    }
}
