// The logo drop page's module. The page loads it once and disposes it when it goes; the drawing is
// the canvas component's own module (Canvas/CanvasComponent.razor.js).
export {};
