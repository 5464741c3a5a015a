// Film strip: the arrows scroll the strip by one group of tiles.
export function ScrollLeft(scroller) {
    scroller.scrollBy({ left: -scroller.clientWidth, behavior: "smooth" });
}

export function ScrollRight(scroller) {
    scroller.scrollBy({ left: scroller.clientWidth, behavior: "smooth" });
}
