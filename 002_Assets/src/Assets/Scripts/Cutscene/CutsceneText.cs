/*
 * Shows a multi-line cutscene text one line at a time in a UI Text. It advances when
 * skipToNextLine is called or, with autoAdvance on, after autoAdvanceTime seconds. Each advance
 * fires the animator's "hide" trigger, and the new line is written only when OnTextHidden is
 * called, so the swap happens once the hide animation has run. When the lines run out, or a line
 * of two characters or fewer comes up, the text is cleared and "finished" is set; the next skip
 * then passes control to the cutscene's OnSkip.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CutsceneText : MonoBehaviour
{

    public Text text;

    public Image imageFade;

    public Button buttonSkip;

    public SceneCutscene cutscene;

    public float autoAdvanceTime = 20;

    public bool showButtonOnFinished = false;

    public bool autoAdvance = false;

    private float autoAdvanceTimeElapsed = 0;

    public Animator animator;

    private int currentLine = 0;

    private int totalLines = 0;

    private List<string> lines;

    private bool finished = false;

    public string separator = ".";

    public bool addSeparator = true;

    private string nextText = string.Empty;

    public void initWithText(string value)
    {
        // Splitting on "\n" with empty entries removed means blank lines never count; the text
        // needs at least one non-empty line, because lines[0] is read right after.
        this.lines = new List<string>(value.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries));

        this.currentLine = 0;

        this.totalLines = this.lines.Count;

        this.finished = false;

        this.nextText = this.lines[currentLine];
        text.text = this.nextText;

        this.animator.SetBool("finished", false);

        this.buttonSkip.gameObject.SetActive(false);

        this.autoAdvanceTimeElapsed = 0;
    }

    void Update()
    {
        if (!this.finished && this.autoAdvance)
        {
            // The timer is reset in skipToNextLine, so manual skips also restart the countdown;
            // once finished, Update stops and never calls OnSkip itself.
            this.autoAdvanceTimeElapsed += Time.deltaTime;

            if (this.autoAdvanceTimeElapsed >= this.autoAdvanceTime)
            {
                this.skipToNextLine();
            }
        }
    }

    public void skipToNextLine()
    {
        if (!this.finished)
        {
            this.autoAdvanceTimeElapsed = 0;

            this.currentLine++;

            if (this.currentLine < this.totalLines)
            {
                this.nextText = this.lines[currentLine];

                // Short lines end the cutscene: with "Hello", "ok", "Bye", skipping from "Hello"
                // reaches "ok" and finishes, so "Bye" is never shown.
                if (this.nextText.Length > 2)
                {
                    this.animator.SetTrigger("hide");
                    this.animator.SetBool("finished", false);
                    return;
                }
            }

            this.finished = true;

            this.text.text = string.Empty;

            this.animator.SetBool("finished", true);
            this.animator.SetTrigger("hide");
        } 
        else
        {
            this.cutscene.OnSkip();
        }
    }

    public void OnTextHidden()
    {
        if (this.finished)
        {
            this.text.text = string.Empty;
            this.showButtonSkip();
        }
        else
        {
            this.text.text = this.nextText;
        }
    }

    public void showButtonSkip()
    {
        if (this.showButtonOnFinished)
            this.buttonSkip.gameObject.SetActive(true);
    }
}
