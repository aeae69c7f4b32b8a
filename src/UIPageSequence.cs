/*
 * Shows one page at a time. Awake hides all pages and shows the first. Next advances and calls
 * OnFinished once the last page is passed, while SkipTo jumps to any valid page. currentIndex
 * equal to Pages.Length marks the sequence as finished.
 */
using UnityEngine;

public class UIPageSequence : MonoBehaviour
{
    public GameObject[] Pages;

    private int currentIndex = 0;

    void Awake()
    {
        if (Pages != null && Pages.Length > 0)
        {
            foreach (GameObject go in Pages)
            {
                go.SetActive(false);
            }

            Pages[0].SetActive(true);
        }
    }

    public void SkipTo(int page)
    {
        // Once the sequence has finished, SkipTo is ignored; out-of-range pages are ignored as
        // well.
        if (currentIndex >= Pages.Length)
            return;

        if (page < Pages.Length && page >= 0)
        {
            Pages[currentIndex].SetActive(false);
            Pages[page].SetActive(true);

            currentIndex = page;
        }
    }

    public void Next()
    {
        // Every Next after the end calls OnFinished again. With 3 pages, the third Next hides page
        // index 2, moves to 3 and calls OnFinished.
        if (currentIndex >= Pages.Length)
        {
            OnFinished();
            return;
        }

        Pages[currentIndex].SetActive(false);
        currentIndex++;

        if (currentIndex < Pages.Length)
            Pages[currentIndex].SetActive(true);
        else
            OnFinished();
    }

    /// <summary>
    /// Hook for subclasses; the base does nothing.
    /// </summary>
    protected virtual void OnFinished()
    {

    }
}
