// Hero carousels: show slide `index` of the scroller and mark its indicator (buttons "inid-{i}"
// in the same section) active.
export function ScrollTo(scroller, index) {
    const slide = scroller.children[index];
    if (slide) scroller.scrollTo({ left: slide.offsetLeft - scroller.offsetLeft, behavior: "smooth" });
    const indicators = scroller.parentElement.querySelectorAll(".indicator");
    indicators.forEach((indicator, i) => indicator.classList.toggle("active", i === index));
}

export function SetIndicatorActive(scroller, index) {
    ScrollTo(scroller, index);
}
